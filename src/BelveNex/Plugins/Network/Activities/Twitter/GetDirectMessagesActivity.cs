using BelveNex.Plugins.Network.Binders.Twitter;
using BelveNex.Plugins.Runtime;

namespace BelveNex.Plugins.Network.Activities.Twitter
{
    /// <summary>
    /// Reads the direct messages the account received or sent into a dataset.
    /// </summary>
    public class GetDirectMessagesActivity : Activity<GetDirectMessagesBinder>
    {
    }
}
