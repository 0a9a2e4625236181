using System;
using System.Net.Sockets;
using BelveNex.Plugins.Core;
using BelveNex.Plugins.Network.Actions;
using BelveNex.Plugins.Runtime;
using BelveNex.Resources.Plugins.Network;

namespace BelveNex.Plugins.Network.Runtime.Activities.SendIM
{
    /// <summary>
    /// Checks made before a message is sent.
    /// </summary>
    public static class Utilities
    {
        /// <summary>
        /// Tries a connection to the service's port on the server that the settings name, and fails
        /// with PortBlocked when it is closed. Without a server setting there is nothing to try.
        /// </summary>
        public static void CheckServicePort(ServiceType serviceType)
        {
            string server = ServiceManager.Server(serviceType);
            int port = ServiceManager.Port(serviceType);
            if (string.IsNullOrEmpty(server))
            {
                return;
            }
            try
            {
                using (TcpClient client = new TcpClient())
                {
                    if (client.ConnectAsync(server, port).Wait(10000))
                    {
                        return;
                    }
                }
            }
            catch (Exception)
            {
            }
            throw new ActivityException(SendIMError.PortBlocked, R.ErrorSendIMPortBlocked_f, serviceType, port, server);
        }
    }
}
