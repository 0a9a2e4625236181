using BelveNex.Plugins.Network.Binders.Http;
using BelveNex.Plugins.Runtime;

namespace BelveNex.Plugins.Network.Activities.Http
{
    /// <summary>
    /// Sends an HTTP PATCH request.
    /// </summary>
    public class PatchActivity : Activity<PatchBinder>
    {
    }
}
