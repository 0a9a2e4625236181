using BelveNex.Plugins.Network.Binders.Facebook;
using BelveNex.Plugins.Runtime;

namespace BelveNex.Plugins.Network.Activities.Facebook
{
    /// <summary>
    /// Checks a Facebook account's token and stores the account as a session.
    /// </summary>
    public class CreateSessionActivity : Activity<CreateSessionBinder>
    {
    }
}
