/*
 * Runs a disconnect-network-drive activity: it checks the binder's drive letter, copies it into a
 * MapDriveConstruct and asks a MapDriveClient to disconnect it. A finally block translates the
 * integer the client returns. A return of 0 ends the step normally. Each listed code throws an
 * ActivityException with a matching MapDriveErrors value and resource message. Any other code
 * throws NetworkDriveDisconnectFailure.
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
    [ActivityRuntime(Executes = typeof(DisconnectNetworkDriveActivity))]
    public class DisconnectNetworkDriveRuntime : ActivityRuntime
    {		
        protected override void ExecuteStep(ExecuteArgs args)
        {
            MapDriveClient Client = new MapDriveClient();
            MapDriveConstruct userInput = new MapDriveConstruct();
            // val starts at 0, so if Disconnect throws before returning, the finally switch takes
            // the 0 case and the original exception propagates unchanged.
            int val = 0; 
            //create a settings object using the binder.
            DisconnectNetworkDriveBinder settings = args.Binder as DisconnectNetworkDriveBinder;
            NullCheck(settings);

            //copy settings object values to the construct
            userInput.DriveLetter = settings.DriveLetter;
            try
            {
                // Only DriveLetter is set on the construct here; none of its other fields are
                // assigned by this runtime.
                val = Client.Disconnect(userInput);
            }
            finally
            {             
                // Codes are matched either as plain numbers or as Mpr constants. For example, a
                // return of 54 throws NetworkBusy and 1203 throws NetworkDriveNotConnected.
                switch (val)
                {
                    case 0:
                        break;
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
                    case Mpr.ERROR_NOT_CONNECTED:
                        throw new ActivityException(MapDriveErrors.NetworkDriveDoesNotExist, R.ErrorNetworkDriveDoesNotExist);
                    // Any return not listed above, including negative values, ends as a generic
                    // disconnect failure.
                    default:
                        throw new ActivityException(MapDriveErrors.NetworkDriveDisconnectFailure, R.ErrorNetworkDriveDisconnectFailure);
                }
            }
        }

        /// <summary>
        /// Only the drive letter is required for a disconnect. It is passed with its field name to
        /// the binder's RFilter.
        /// </summary>
        private void NullCheck(DisconnectNetworkDriveBinder binder)
        {
            binder.RFilter(binder.DriveLetter, "DriveLetter");
        }
    }
}
