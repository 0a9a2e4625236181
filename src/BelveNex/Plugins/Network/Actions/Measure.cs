namespace BelveNex.Plugins.Network.Actions
{
    /// <summary>
    /// Unit of a timeout value.
    /// </summary>
    public enum Measure
    {
        Milliseconds,
        Seconds,
        Minutes,
        Hours
    }
}
