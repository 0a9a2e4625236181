using BelveNex.Plugins.Network.Constructs;
using BelveNex.Stubs.Windows;

namespace BelveNex.Plugins.Network.Core
{
    /// <summary>
    /// Maps and unmaps network drives, answering Windows' result code (0 for success).
    /// </summary>
    public class MapDriveClient
    {
        /// <summary>
        /// Maps NetworkPath to DriveLetter ("Z" or "Z:") with the credentials given, kept across
        /// logons when bReconnect is set.
        /// </summary>
        public int Connect(MapDriveConstruct input)
        {
            return Mpr.WNetAddConnection2(Device(input.DriveLetter), input.NetworkPath,
                string.IsNullOrEmpty(input.Password) ? null : input.Password,
                string.IsNullOrEmpty(input.UserName) ? null : input.UserName,
                input.bReconnect ? Mpr.CONNECT_UPDATE_PROFILE : 0);
        }

        /// <summary>
        /// Removes DriveLetter's mapping.
        /// </summary>
        public int Disconnect(MapDriveConstruct input)
        {
            return Mpr.WNetCancelConnection2(Device(input.DriveLetter));
        }

        private static string Device(string letter)
        {
            return letter.Length == 1 ? letter + ":" : letter;
        }
    }
}
