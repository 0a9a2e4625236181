using BelveNex.Plugins.Runtime;

namespace BelveNex.Plugins.Network.Binders.Network
{
    /// <summary>
    /// The settings of the map network drive step.
    /// </summary>
    public class MapNetworkDriveBinder : ActivityBinder
    {
        /// <summary>
        /// The share to map, as \\server\share.
        /// </summary>
        public string NetworkPath { get; set; }

        /// <summary>
        /// The drive letter to map it to.
        /// </summary>
        public string DriveLetter { get; set; }

        /// <summary>
        /// The user name to log on to the share with; empty for the current user.
        /// </summary>
        public string UserName { get; set; }

        /// <summary>
        /// The password to log on with.
        /// </summary>
        public string Password { get; set; }

        /// <summary>
        /// Whether the mapping is restored at the next logon.
        /// </summary>
        public bool bReconnect { get; set; }
    }
}
