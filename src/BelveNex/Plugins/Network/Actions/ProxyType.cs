namespace BelveNex.Plugins.Network.Actions
{
    /// <summary>
    /// How an HTTP or AS2 request reaches the server: through the stored default proxy, the
    /// system's, none, or a proxy the step names.
    /// </summary>
    public enum ProxyType
    {
        DefaultWinHTTP,
        DefaultSystem,
        ProxyDefault,
        ProxyNoProxy,
        Custom
    }
}
