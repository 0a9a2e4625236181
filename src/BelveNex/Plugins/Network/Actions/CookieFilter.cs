namespace BelveNex.Plugins.Network.Actions
{
    /// <summary>
    /// Which cookies an HTTP step keeps: none, or all of them, read from and written to the cookie file.
    /// </summary>
    public enum CookieFilter
    {
        None,
        All
    }
}
