using BelveNex.Plugins.Network.Binders.Facebook;
using BelveNex.Plugins.Runtime;

namespace BelveNex.Plugins.Network.Activities.Facebook
{
    /// <summary>
    /// Searches Facebook for users, pages, places and more.
    /// </summary>
    public class SearchActivity : Activity<SearchBinder>
    {
    }
}
