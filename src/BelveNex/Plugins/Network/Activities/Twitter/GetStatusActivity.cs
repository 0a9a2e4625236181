using BelveNex.Plugins.Network.Binders.Twitter;
using BelveNex.Plugins.Runtime;

namespace BelveNex.Plugins.Network.Activities.Twitter
{
    /// <summary>
    /// Reads a status by ID, or the account's newest, into a variable and a dataset.
    /// </summary>
    public class GetStatusActivity : Activity<GetStatusBinder>
    {
    }
}
