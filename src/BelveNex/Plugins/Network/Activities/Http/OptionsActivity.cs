using BelveNex.Plugins.Network.Binders.Http;
using BelveNex.Plugins.Runtime;

namespace BelveNex.Plugins.Network.Activities.Http
{
    /// <summary>
    /// Sends an HTTP OPTIONS request.
    /// </summary>
    public class OptionsActivity : Activity<OptionsBinder>
    {
    }
}
