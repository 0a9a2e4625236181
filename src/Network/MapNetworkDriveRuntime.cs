/*
 * Runs a map-network-drive activity: checks the drive letter and network path, copies the
 * credentials, path, letter and reconnect flag into a MapDriveConstruct, and asks a MapDriveClient
 * to connect. The returned integer decides the outcome. A return of 0 ends the step normally, each
 * listed code throws an ActivityException with its MapDriveErrors value and resource message, and
 * any other code throws NetworkDriveConnectionFailure. The code table matches the disconnect
 * runtime's, except that it also maps Mpr.ERROR_LOGON_FAILURE and does not map
 * Mpr.ERROR_NOT_CONNECTED.
 */
using BelveNex.Plugins.Runtime;
using BelveNex.Plugins.Core;
using BelveNex.Plugins.Network.Activities.Network;
using BelveNex.Plugins.Network.Actions;
using BelveNex.Plugins.Network.Binders.Network;
using BelveNex.Plugins.Network.Core;
using BelveNex.Plugins.Network.Constructs;
using BelveNex.Resources.Plugins.Network;
using BelveNex.Stubs.Windows;

namespace BelveNex.Plugins.Network.Runtime.Activities.Network
{
    [ActivityRuntime(Executes = typeof(MapNetworkDriveActivity))]
    public class MapNetworkDriveRuntime : ActivityRuntime
    {
		protected override void ExecuteStep(ExecuteArgs args)
        {
            MapDriveClient Client = new MapDriveClient();
            MapDriveConstruct userInput = new MapDriveConstruct();
            // create a settings object using the binder.
            MapNetworkDriveBinder settings = args.Binder as MapNetworkDriveBinder;
            NullCheck(settings);

            // UserName and Password are copied as they are; they are not passed to NullCheck.
            userInput.UserName = settings.UserName;
            userInput.Password = settings.Password;
            userInput.NetworkPath = settings.NetworkPath;
            userInput.DriveLetter = settings.DriveLetter;
            userInput.bReconnect = settings.bReconnect;

            // Unlike the disconnect runtime, this call has no try/finally, so an exception from
            // Connect propagates directly and the switch never runs.
            int val = Client.Connect(userInput);

            // For example, a return of 55 throws InvalidNetworkDevice, and 1222 throws NoNetwork.
            switch (val)
            {
                case 0:
                    {
                        return;
                    }
                case 50:
                    throw new ActivityException(MapDriveErrors.ActionNotSupported, R.ErrorActionNotSupported);
                case Mpr.ERROR_BAD_NETPATH:
                    throw new ActivityException(MapDriveErrors.CouldNotConnectNetDrive, R.ErrorCouldNotConnectNetDrive);
                case Mpr.ERROR_ALREADY_ASSIGNED:
                    throw new ActivityException(MapDriveErrors.AssignedDrive, R.ErrorAssignedDrive);
                case 66:
                    throw new ActivityException(MapDriveErrors.DeviceNetworkMissMatch, R.ErrorDeviceNetworkMissMatch);
                case Mpr.ERROR_BAD_DEVICE:
                    throw new ActivityException(MapDriveErrors.InvalidLocalDevice, R.ErrorInvalidLocalDevice);
                case 55:
                    throw new ActivityException(MapDriveErrors.InvalidNetworkDevice, R.ErrorInvalidNetworkDevice);
                case 54:
                    throw new ActivityException(MapDriveErrors.NetworkBusy, R.ErrorNetworkBusy);
                case Mpr.ERROR_INVALID_PASSWORD:
                    throw new ActivityException(MapDriveErrors.InvalidPassword, R.ErrorInvalidPassword);
                case 1222:
                    throw new ActivityException(MapDriveErrors.NoNetwork, R.ErrorNoNetwork);
                case 1203:
                    throw new ActivityException(MapDriveErrors.NetworkDriveNotConnected, R.ErrorNetworkDriveNotConnected);
                case Mpr.ERROR_LOGON_FAILURE:
                    throw new ActivityException(MapDriveErrors.NetworkDriveLogonFailure, R.ErrorNetworkDriveLogonFailure);
                default:
                    throw new ActivityException(MapDriveErrors.NetworkDriveConnectionFailure, R.ErrorNetworkDriveConnectionFailure);
            }

        }

        /// <summary>
        /// Both the drive letter and the network path are required; the credentials are not
        /// checked.
        /// </summary>
        private void NullCheck(MapNetworkDriveBinder binder)
        {
            binder.RFilter(binder.DriveLetter, "DriveLetter");
            binder.RFilter(binder.NetworkPath, "NetworkPath");
        }
    }
}
