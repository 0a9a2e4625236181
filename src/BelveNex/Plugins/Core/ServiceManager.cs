using System;
using BelveNex.Plugins.Network.Actions;
using BelveNex.Plugins.Network.Constructs;

namespace BelveNex.Plugins.Core
{
    /// <summary>
    /// Picks the message client for a service type, and knows where each service is reached.
    /// </summary>
    public class ServiceManager
    {
        private readonly ServiceType serviceType;
        private readonly MsgConstruct message;

        public ServiceManager(ServiceType serviceType, MsgConstruct message)
        {
            this.serviceType = serviceType;
            this.message = message;
        }

        /// <summary>The client that sends the message through the service.</summary>
        public MessageClient GetClient()
        {
            return new JabberClient(message, Server(serviceType), Port(serviceType));
        }

        /// <summary>
        /// The server that the setting JABBER_SERVER names; null when it is not set (the client
        /// then connects to the account's domain).
        /// </summary>
        public static string Server(ServiceType serviceType)
        {
            string server = Environment.GetEnvironmentVariable("JABBER_SERVER");
            return string.IsNullOrEmpty(server) ? null : server;
        }

        /// <summary>The port that the setting JABBER_PORT names, else 5222.</summary>
        public static int Port(ServiceType serviceType)
        {
            int port;
            return int.TryParse(Environment.GetEnvironmentVariable("JABBER_PORT"), out port) ? port : 5222;
        }
    }
}
