namespace BelveNex.Plugins.Network.Actions
{
    /// <summary>
    /// What an HTTP PUT sends: the data itself, or the file the data names.
    /// </summary>
    public enum PutType
    {
        content,
        fromFile
    }
}
