using BelveNex.Plugins.Network.Binders.Twitter;
using BelveNex.Plugins.Runtime;

namespace BelveNex.Plugins.Network.Activities.Twitter
{
    /// <summary>
    /// Reads the account's own or home timeline into a dataset.
    /// </summary>
    public class GetTimelineActivity : Activity<GetTimelineBinder>
    {
    }
}
