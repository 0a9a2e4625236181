using BelveNex.Plugins.Network.Binders.Twitter;
using BelveNex.Plugins.Runtime;

namespace BelveNex.Plugins.Network.Activities.Twitter
{
    /// <summary>
    /// Searches the statuses into a dataset.
    /// </summary>
    public class SearchActivity : Activity<SearchBinder>
    {
    }
}
