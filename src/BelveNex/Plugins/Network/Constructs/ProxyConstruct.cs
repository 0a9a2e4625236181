using BelveNex.Plugins.Network.Actions;

namespace BelveNex.Plugins.Network.Constructs
{
    /// <summary>
    /// The proxy a request goes through.
    /// </summary>
    public class ProxyConstruct
    {
        public ProxyType Type { get; set; }

        public string Server { get; set; }

        public int Port { get; set; }

        public string Username { get; set; }

        public string Password { get; set; }
    }
}
