namespace BelveNex.Plugins.Network.Actions
{
    /// <summary>
    /// The instant message services that the Send IM activity signs in to.
    /// </summary>
    public enum ServiceType
    {
        Jabber
    }
}
