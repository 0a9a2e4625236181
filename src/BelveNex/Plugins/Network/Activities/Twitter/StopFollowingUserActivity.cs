using BelveNex.Plugins.Network.Binders.Twitter;
using BelveNex.Plugins.Runtime;

namespace BelveNex.Plugins.Network.Activities.Twitter
{
    /// <summary>
    /// Stops following a user.
    /// </summary>
    public class StopFollowingUserActivity : Activity<StopFollowingUserBinder>
    {
    }
}
