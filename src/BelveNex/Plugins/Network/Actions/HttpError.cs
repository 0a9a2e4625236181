namespace BelveNex.Plugins.Network.Actions
{
    /// <summary>
    /// Error codes of the HTTP activities.
    /// </summary>
    public enum HttpError
    {
        ErrorFileAlreadyExist,
        ErrorFileNotExist,
        TIMEOUT_EXCEEDED,
        BAD_PROXY_SETTINGS,
        COULD_NOT_CONNECT,
        HTTP_ERROR,
        PersistFailed
    }
}
