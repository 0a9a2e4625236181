using BelveNex.Plugins.Network.Binders.Http;
using BelveNex.Plugins.Runtime;

namespace BelveNex.Plugins.Network.Activities.Http
{
    /// <summary>
    /// Sends an HTTP TRACE request.
    /// </summary>
    public class TraceActivity : Activity<TraceBinder>
    {
    }
}
