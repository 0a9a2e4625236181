using BelveNex.Plugins.Network.Binders.Http;
using BelveNex.Plugins.Runtime;

namespace BelveNex.Plugins.Network.Activities.Http
{
    /// <summary>
    /// Sends an HTTP HEAD request.
    /// </summary>
    public class HeadActivity : Activity<HeadBinder>
    {
    }
}
