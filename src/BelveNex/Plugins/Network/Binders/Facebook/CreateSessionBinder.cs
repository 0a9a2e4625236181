namespace BelveNex.Plugins.Network.Binders.Facebook
{
    /// <summary>
    /// Settings of Create session: the account to check and the session name to store it under.
    /// </summary>
    public class CreateSessionBinder : FacebookControlBinder
    {
    }
}
