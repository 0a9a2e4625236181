namespace BelveNex.Plugins.Network
{
    /// <summary>
    /// The network plugin: activities for HTTP, Twitter, Facebook, AS2, DDE, network and instant
    /// messages.
    /// </summary>
    public class NetworkPlugin : Plugin
    {
        public override string Name
        {
            get { return "Network"; }
        }
    }
}
