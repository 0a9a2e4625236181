using BelveNex.Plugins.Network.Binders.Http;
using BelveNex.Plugins.Runtime;

namespace BelveNex.Plugins.Network.Activities.Http
{
    /// <summary>
    /// Sends an HTTP GET request.
    /// </summary>
    public class GetActivity : Activity<GetBinder>
    {
    }
}
