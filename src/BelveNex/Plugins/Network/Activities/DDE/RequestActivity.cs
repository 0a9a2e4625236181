using BelveNex.Plugins.Network.Binders.DDE;
using BelveNex.Plugins.Runtime;

namespace BelveNex.Plugins.Network.Activities.DDE
{
    /// <summary>
    /// Reads an item from a DDE server into a variable.
    /// </summary>
    public class RequestActivity : Activity<RequestBinder>
    {
    }
}
