namespace BelveNex.Plugins.Network.Actions
{
    /// <summary>
    /// Error codes of the AS2 activities.
    /// </summary>
    public enum AS2Error
    {
        AS2Failed
    }
}
