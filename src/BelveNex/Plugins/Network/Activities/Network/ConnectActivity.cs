using BelveNex.Plugins.Network.Binders.Network;
using BelveNex.Plugins.Runtime;

namespace BelveNex.Plugins.Network.Activities.Network
{
    /// <summary>
    /// Dials a phonebook entry or a phone number.
    /// </summary>
    public class ConnectActivity : Activity<ConnectBinder>
    {
    }
}
