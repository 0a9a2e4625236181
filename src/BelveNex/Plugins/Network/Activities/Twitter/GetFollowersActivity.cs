using BelveNex.Plugins.Network.Binders.Twitter;
using BelveNex.Plugins.Runtime;

namespace BelveNex.Plugins.Network.Activities.Twitter
{
    /// <summary>
    /// Lists the followers of the account (or of a user it names) into a dataset.
    /// </summary>
    public class GetFollowersActivity : Activity<GetFollowersBinder>
    {
    }
}
