using BelveNex.Plugins.Network.Binders.Http;
using BelveNex.Plugins.Runtime;

namespace BelveNex.Plugins.Network.Activities.Http
{
    /// <summary>
    /// Sends an HTTP PUT request.
    /// </summary>
    public class PutActivity : Activity<PutBinder>
    {
    }
}
