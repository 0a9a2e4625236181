using BelveNex.Plugins.Network.Binders.Twitter;
using BelveNex.Plugins.Runtime;

namespace BelveNex.Plugins.Network.Activities.Twitter
{
    /// <summary>
    /// Sends a direct message to a user.
    /// </summary>
    public class SendDirectMessageActivity : Activity<SendDirectMessageBinder>
    {
    }
}
