using BelveNex.Plugins.Network.Binders.Http;
using BelveNex.Plugins.Runtime;

namespace BelveNex.Plugins.Network.Activities.Http
{
    /// <summary>
    /// Sends an HTTP POST request.
    /// </summary>
    public class PostActivity : Activity<PostBinder>
    {
    }
}
