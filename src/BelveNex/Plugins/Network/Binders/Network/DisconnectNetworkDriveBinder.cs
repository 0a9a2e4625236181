using BelveNex.Plugins.Runtime;

namespace BelveNex.Plugins.Network.Binders.Network
{
    /// <summary>
    /// The settings of the disconnect network drive step.
    /// </summary>
    public class DisconnectNetworkDriveBinder : ActivityBinder
    {
        /// <summary>
        /// The drive letter whose mapping is removed.
        /// </summary>
        public string DriveLetter { get; set; }
    }
}
