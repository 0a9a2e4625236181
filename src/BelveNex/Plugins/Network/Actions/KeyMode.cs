namespace BelveNex.Plugins.Network.Actions
{
    /// <summary>
    /// Which application key a Facebook activity signs in with: the product's, or the user's own
    /// app id and secret.
    /// </summary>
    public enum KeyMode
    {
        Default,
        CustomKey
    }
}
