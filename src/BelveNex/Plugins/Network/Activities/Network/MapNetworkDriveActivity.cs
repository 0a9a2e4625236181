using BelveNex.Plugins.Network.Binders.Network;
using BelveNex.Plugins.Runtime;

namespace BelveNex.Plugins.Network.Activities.Network
{
    /// <summary>
    /// Maps a network path to a drive letter.
    /// </summary>
    public class MapNetworkDriveActivity : Activity<MapNetworkDriveBinder>
    {
    }
}
