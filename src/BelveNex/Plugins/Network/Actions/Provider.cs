namespace BelveNex.Plugins.Network.Actions
{
    /// <summary>
    /// Where an HTTP step takes its settings from: the step itself, or a session defined before.
    /// </summary>
    public enum Provider
    {
        Variable,
        Session
    }
}
