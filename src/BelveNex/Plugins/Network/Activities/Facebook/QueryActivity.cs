using BelveNex.Plugins.Network.Binders.Facebook;
using BelveNex.Plugins.Runtime;

namespace BelveNex.Plugins.Network.Activities.Facebook
{
    /// <summary>
    /// Runs a Facebook query and keeps its rows in a dataset.
    /// </summary>
    public class QueryActivity : Activity<QueryBinder>
    {
    }
}
