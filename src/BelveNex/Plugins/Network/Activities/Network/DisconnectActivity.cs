using BelveNex.Plugins.Network.Binders.Network;
using BelveNex.Plugins.Runtime;

namespace BelveNex.Plugins.Network.Activities.Network
{
    /// <summary>
    /// Hangs up a phonebook entry's connection, or all connections.
    /// </summary>
    public class DisconnectActivity : Activity<DisconnectBinder>
    {
    }
}
