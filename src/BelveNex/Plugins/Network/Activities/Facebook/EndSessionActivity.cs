using BelveNex.Plugins.Network.Binders.Facebook;
using BelveNex.Plugins.Runtime;

namespace BelveNex.Plugins.Network.Activities.Facebook
{
    /// <summary>
    /// Removes a Facebook session.
    /// </summary>
    public class EndSessionActivity : Activity<EndSessionBinder>
    {
    }
}
