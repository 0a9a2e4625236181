/*
 * Adds to R the texts for ping, dial-up connections and network drives. Each drive text is a plain
 * sentence without placeholders, naming one way that mapping or unmapping a drive can fail.
 */
namespace BelveNex.Resources.Plugins.Network
{
    public static partial class R
    {
        public static string ActivityRunningPing = "Pinging {0}.";
        /// <summary>
        /// Although its name has no _f suffix, this text holds a {0} placeholder. Given to
        /// string.Format with no argument, it throws FormatException; shown unformatted, it keeps
        /// the literal '{0}'.
        /// </summary>
        public static string ErrorPingInvalidHostNameIP = "The host name or IP address '{0}' is not valid.";
        public static string ErrorPingMachineError_f = "The ping failed: {0}.";
        public static string ActivityDialing_f = "Dialing {0}.";
        public static string ActivityConnected_f = "Connected to {0}.";
        /// <summary>
        /// The dial and hang-up errors take three arguments: {0} what is dialed or hung up, {1} an
        /// error number and {2} its description. Since {1} has no format, an integer prints in
        /// decimal.
        /// </summary>
        public static string ErrorDialFailed_f = "Dialing {0} failed: error {1}, {2}";
        public static string ActivityHungUp_f = "Hung up {0}.";
        /// <summary>
        /// Has no placeholder, unlike ActivityHungUp_f, so it can be shown as it stands.
        /// </summary>
        public static string ActivityNoConnection = "No open connection to hang up.";
        public static string ErrorHangUpFailed_f = "Hanging up {0} failed: error {1}, {2}";
        public static string ErrorActionNotSupported = "The network does not support this request.";
        public static string ErrorCouldNotConnectNetDrive = "The network path was not found.";
        public static string ErrorAssignedDrive = "The drive letter is already in use.";
        public static string ErrorDeviceNetworkMissMatch = "The network resource is not of the right type for a drive.";
        public static string ErrorInvalidLocalDevice = "The drive letter is not a valid local device.";
        public static string ErrorInvalidNetworkDevice = "The network resource is no longer available.";
        public static string ErrorNetworkBusy = "The network is busy.";
        public static string ErrorInvalidPassword = "The password is not valid.";
        public static string ErrorNoNetwork = "The network is not present or not started.";
        public static string ErrorNetworkDriveNotConnected = "The network path is not valid or the network is not reachable.";
        public static string ErrorNetworkDriveLogonFailure = "The user name or password is not correct.";
        public static string ErrorNetworkDriveConnectionFailure = "The network drive could not be mapped.";
        public static string ErrorNetworkDriveDoesNotExist = "The drive is not mapped.";
        public static string ErrorNetworkDriveDisconnectFailure = "The network drive could not be disconnected.";
    }
}
