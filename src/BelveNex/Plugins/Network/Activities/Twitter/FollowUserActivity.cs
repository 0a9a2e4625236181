using BelveNex.Plugins.Network.Binders.Twitter;
using BelveNex.Plugins.Runtime;

namespace BelveNex.Plugins.Network.Activities.Twitter
{
    /// <summary>
    /// Follows a user.
    /// </summary>
    public class FollowUserActivity : Activity<FollowUserBinder>
    {
    }
}
