using BelveNex.Plugins.Network.Binders.Twitter;
using BelveNex.Plugins.Runtime;

namespace BelveNex.Plugins.Network.Activities.Twitter
{
    /// <summary>
    /// Posts a status for the account.
    /// </summary>
    public class UpdateStatusActivity : Activity<UpdateStatusBinder>
    {
    }
}
