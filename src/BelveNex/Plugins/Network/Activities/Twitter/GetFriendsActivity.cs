using BelveNex.Plugins.Network.Binders.Twitter;
using BelveNex.Plugins.Runtime;

namespace BelveNex.Plugins.Network.Activities.Twitter
{
    /// <summary>
    /// Lists the users the account (or a user it names) follows into a dataset.
    /// </summary>
    public class GetFriendsActivity : Activity<GetFriendsBinder>
    {
    }
}
