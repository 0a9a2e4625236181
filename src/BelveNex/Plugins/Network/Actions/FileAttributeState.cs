namespace BelveNex.Plugins.Network.Actions
{
    /// <summary>
    /// How a file filter treats one file attribute: ignore it, require it, or require its absence.
    /// </summary>
    public enum FileAttributeState
    {
        Ignore,
        Set,
        NotSet
    }
}
