namespace BelveNex.Plugins.Network.Actions
{
    /// <summary>
    /// Error codes of the Send IM activity.
    /// </summary>
    public enum SendIMError
    {
        SendMsgError,
        PortBlocked
    }
}
