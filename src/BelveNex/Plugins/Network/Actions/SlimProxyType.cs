namespace BelveNex.Plugins.Network.Actions
{
    /// <summary>
    /// Proxy choice of the social network activities: none, or the server the step names.
    /// </summary>
    public enum SlimProxyType
    {
        None,
        Custom
    }
}
