using BelveNex.Plugins.Network.Binders.Http;
using BelveNex.Plugins.Runtime;

namespace BelveNex.Plugins.Network.Activities.Http
{
    /// <summary>
    /// Ends an HTTP session.
    /// </summary>
    public class ClearActivity : Activity<ClearBinder>
    {
    }
}
