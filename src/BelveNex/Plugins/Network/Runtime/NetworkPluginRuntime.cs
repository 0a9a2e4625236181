/*
 * Declares the network plugin's runtime as a COM-exposed class with a fixed GUID, linked to
 * NetworkPlugin by its Plugin attribute; it adds nothing to AmRuntime.
 */
using System;
using System.Runtime.InteropServices;
using BelveNex.Plugins.Runtime;
using BelveNex.Plugins.Network;


namespace BelveNex.Plugins.Network.Runtime
{
    /// <summary>
    /// Runtime class of the network plugin.
    /// </summary>
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [Guid("8D46CD0E-1ECD-4584-ACD9-D5264BFDF4CF")]
    [Plugin(DefinedBy = typeof(NetworkPlugin))]
    public class NetworkPluginRuntime : AmRuntime
    {
        public NetworkPluginRuntime()
        {
        }
    }
}
