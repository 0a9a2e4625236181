namespace BelveNex.Plugins.Network.Actions
{
    /// <summary>
    /// What an HTTP PATCH sends: the data itself, or the file the data names.
    /// </summary>
    public enum PatchType
    {
        Content,
        File
    }
}
