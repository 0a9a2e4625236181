namespace BelveNex.Plugins.Network.Actions
{
    /// <summary>
    /// What the disconnect step hangs up: one phonebook entry's connection or all connections.
    /// </summary>
    public enum DisconnectType
    {
        Entry,
        All
    }
}
