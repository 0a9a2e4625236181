using BelveNex.Plugins.Network.Binders.Http;
using BelveNex.Plugins.Runtime;

namespace BelveNex.Plugins.Network.Activities.Http
{
    /// <summary>
    /// Sends an HTTP DELETE request.
    /// </summary>
    public class DeleteActivity : Activity<DeleteBinder>
    {
    }
}
