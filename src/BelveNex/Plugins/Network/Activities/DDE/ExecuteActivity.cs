using BelveNex.Plugins.Network.Binders.DDE;
using BelveNex.Plugins.Runtime;

namespace BelveNex.Plugins.Network.Activities.DDE
{
    /// <summary>
    /// Sends a command to a DDE server.
    /// </summary>
    public class ExecuteActivity : Activity<ExecuteBinder>
    {
    }
}
