namespace BelveNex.Plugins.Network.Actions
{
    /// <summary>
    /// Error codes of the DDE activities.
    /// </summary>
    public enum DDEErrors
    {
        DDEFailedRequest,
        DDEFailedPoke,
        DDEFailedExecute
    }
}
