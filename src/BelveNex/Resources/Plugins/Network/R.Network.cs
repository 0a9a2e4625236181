namespace BelveNex.Resources.Plugins.Network
{
    public static partial class R
    {
        public static string ActivityRunningPing = "Pinging {0}.";
        public static string ErrorPingInvalidHostNameIP = "The host name or IP address '{0}' is not valid.";
        public static string ErrorPingMachineError_f = "The ping failed: {0}.";
    }
}
