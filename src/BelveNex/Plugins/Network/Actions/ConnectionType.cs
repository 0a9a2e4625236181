namespace BelveNex.Plugins.Network.Actions
{
    /// <summary>
    /// Where a Facebook activity takes its account from: the fields of the step, or a session that
    /// Create session stored in the engine.
    /// </summary>
    public enum ConnectionType
    {
        ThirdParty,
        BelveNexEngine
    }
}
