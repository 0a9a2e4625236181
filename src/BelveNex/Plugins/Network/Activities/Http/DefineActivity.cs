using BelveNex.Plugins.Network.Binders.Http;
using BelveNex.Plugins.Runtime;

namespace BelveNex.Plugins.Network.Activities.Http
{
    /// <summary>
    /// Defines an HTTP session that later steps use.
    /// </summary>
    public class DefineActivity : Activity<DefineBinder>
    {
    }
}
