namespace BelveNex.Plugins.Core
{
    /// <summary>
    /// A client of one instant message service: signs in, sends one message and signs out.
    /// </summary>
    public abstract class MessageClient
    {
        public abstract void SendMessage();
    }
}
