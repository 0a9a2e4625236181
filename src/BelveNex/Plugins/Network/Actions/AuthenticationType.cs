namespace BelveNex.Plugins.Network.Actions
{
    /// <summary>
    /// How a request signs in to the server.
    /// </summary>
    public enum AuthenticationType
    {
        None,
        Basic,
        OAuth20WebApp
    }
}
