using BelveNex.Plugins.Network.Binders.Twitter;
using BelveNex.Plugins.Runtime;

namespace BelveNex.Plugins.Network.Activities.Twitter
{
    /// <summary>
    /// Deletes a status by ID, or the account's newest, and returns its text and row.
    /// </summary>
    public class DeleteStatusActivity : Activity<DeleteStatusBinder>
    {
    }
}
