using BelveNex.Plugins.Network.Binders.Network;
using BelveNex.Plugins.Runtime;

namespace BelveNex.Plugins.Network.Activities.Network
{
    /// <summary>
    /// Removes a drive letter's mapping.
    /// </summary>
    public class DisconnectNetworkDriveActivity : Activity<DisconnectNetworkDriveBinder>
    {
    }
}
