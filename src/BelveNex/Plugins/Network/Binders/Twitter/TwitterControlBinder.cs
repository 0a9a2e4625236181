using BelveNex.Plugins.Network.Actions;
using BelveNex.Plugins.Runtime;

namespace BelveNex.Plugins.Network.Binders.Twitter
{
    /// <summary>
    /// Settings every Twitter step shares: the account's access tokens, the application's
    /// consumer pair (optional), the proxy and SSL.
    /// </summary>
    public abstract class TwitterControlBinder : ActivityBinder
    {
        public string AccessToken { get; set; }

        public string SecretToken { get; set; }

        public string ConsumerKey { get; set; }

        public string ConsumerSecret { get; set; }

        public SlimProxyType ProxyType { get; set; }

        public string ProxyServer { get; set; }

        public string ProxyPort { get; set; }

        public string ProxyUser { get; set; }

        public string ProxyPassword { get; set; }

        public string EnableSsl { get; set; }

        /// <summary>
        /// EnableSsl evaluated: true only when it reads "true".
        /// </summary>
        public bool bEnableSsl
        {
            get
            {
                bool enabled;
                return bool.TryParse(Evaluate(EnableSsl), out enabled) && enabled;
            }
        }
    }
}
