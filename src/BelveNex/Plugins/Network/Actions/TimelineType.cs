namespace BelveNex.Plugins.Network.Actions
{
    /// <summary>
    /// Which timeline GetTimeline reads: the user's own or the home timeline; the public and
    /// friends timelines are no longer served and are refused.
    /// </summary>
    public enum TimelineType
    {
        Mine,
        Home,
        Public,
        Friends
    }
}
