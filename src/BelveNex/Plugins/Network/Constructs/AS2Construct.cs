using BelveNex.Plugins.Network.Actions;

namespace BelveNex.Plugins.Network.Constructs
{
    /// <summary>
    /// How an AS2 message is posted: sign-in, timeout, user agent, certificates and proxy.
    /// </summary>
    public class AS2Construct
    {
        public AuthenticationType AuthenticationType { get; set; }

        public string Username { get; set; }

        public string Password { get; set; }

        /// <summary>Seconds to wait for the partner; 0 waits as long as the default.</summary>
        public int Timeout { get; set; }

        public string UserAgent { get; set; }

        /// <summary>Accepts a server certificate that does not check out.</summary>
        public bool IgnoreServerCertificate { get; set; }

        /// <summary>Client certificate file (PKCS#12), or empty for none.</summary>
        public string Certificate { get; set; }

        public string Passphrase { get; set; }

        public ProxyConstruct Proxy { get; set; }
    }
}
