namespace BelveNex.Plugins.Network.Actions
{
    /// <summary>
    /// Error codes of the network drive activities, one per Windows code they tell apart.
    /// </summary>
    public enum MapDriveErrors
    {
        ActionNotSupported,
        CouldNotConnectNetDrive,
        AssignedDrive,
        DeviceNetworkMissMatch,
        InvalidLocalDevice,
        InvalidNetworkDevice,
        NetworkBusy,
        InvalidPassword,
        NoNetwork,
        NetworkDriveNotConnected,
        NetworkDriveLogonFailure,
        NetworkDriveConnectionFailure,
        NetworkDriveDoesNotExist,
        NetworkDriveDisconnectFailure
    }
}
