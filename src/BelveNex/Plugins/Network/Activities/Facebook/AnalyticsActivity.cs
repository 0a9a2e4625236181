using BelveNex.Plugins.Network.Binders.Facebook;
using BelveNex.Plugins.Runtime;

namespace BelveNex.Plugins.Network.Activities.Facebook
{
    /// <summary>
    /// Reads a page's figures into variables and a dataset.
    /// </summary>
    public class AnalyticsActivity : Activity<AnalyticsBinder>
    {
    }
}
