namespace BelveNex.Plugins.Network.Actions
{
    /// <summary>
    /// What an HTTP POST sends: the data itself, or name-value fields with an optional file.
    /// </summary>
    public enum PostType
    {
        content,
        nameValueFile
    }
}
