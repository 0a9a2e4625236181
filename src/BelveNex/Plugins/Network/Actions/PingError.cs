namespace BelveNex.Plugins.Network.Actions
{
    /// <summary>
    /// Error codes of the Ping activity.
    /// </summary>
    public enum PingError
    {
        InvalidHostName,
        MachineConError
    }
}
