namespace BelveNex.Plugins.Network.Actions
{
    /// <summary>
    /// Error codes of the Twitter activities.
    /// </summary>
    public enum TwitterErrors
    {
        UnkownError,
        TwitterFailed,
        AccessDenied,
        FailedToFindStatus,
        FailedToFindUser,
        ParameterOutOfRange
    }
}
