using BelveNex.Plugins.Network.Binders.Twitter;
using BelveNex.Plugins.Runtime;

namespace BelveNex.Plugins.Network.Activities.Twitter
{
    /// <summary>
    /// Reads the statuses that mention the account into a dataset.
    /// </summary>
    public class GetMentionsActivity : Activity<GetMentionsBinder>
    {
    }
}
