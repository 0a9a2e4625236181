/*
 * Holds the settings of the AS2 Send step as the step wrote them. Each R-prefixed property passes
 * its raw text through RFilter with an upper-case key. RTimeout and RProxyPort then parse that
 * filtered text as an integer. The constructor sets the defaults a new step starts with.
 */
using System;
using System.Globalization;
using BelveNex.Plugins.Network.Actions;
using BelveNex.Plugins.Runtime;

namespace BelveNex.Plugins.Network.Binders.AS2
{
    /// <summary>
    /// Settings of the AS2 Send activity.
    /// </summary>
    public class SendBinder : ActivityBinder
    {
        /// <summary>
        /// AuthType stays at None, because None is the first member and so the enum's default
        /// value.
        /// </summary>
        public SendBinder()
        {
            ProxyType = ProxyType.ProxyDefault;
            Timeout = "60";
            UserAgent = "BelveNex AS2";
        }

        public string Url { get; set; }

        public string RUrl { get { return RFilter(Url, "URL"); } }

        public string AS2Message { get; set; }

        public string RAS2Message { get { return RFilter(AS2Message, "AS2MESSAGE"); } }

        /// <summary>The file that receives the partner's answer.</summary>
        public string AS2Receipt { get; set; }

        public string RAS2Receipt { get { return RFilter(AS2Receipt, "AS2RECEIPT"); } }

        public AuthenticationType AuthType { get; set; }

        public string Username { get; set; }

        public string Password { get; set; }

        /// <summary>Seconds to wait for the partner.</summary>
        public string Timeout { get; set; }

        /// <summary>
        /// Parsed again on each read with the invariant culture, so "60" gives 60 on any locale,
        /// while text that is not a number throws FormatException.
        /// </summary>
        public int RTimeout { get { return Convert.ToInt32(RFilter(Timeout, "TIMEOUT"), CultureInfo.InvariantCulture); } }

        public string UserAgent { get; set; }

        public bool IgnoreInvalidCert { get; set; }

        /// <summary>Client certificate file (PKCS#12).</summary>
        public string Certificate { get; set; }

        public string CertificatePassphrase { get; set; }

        public ProxyType ProxyType { get; set; }

        public string ProxyServer { get; set; }

        public string RProxyServer { get { return RFilter(ProxyServer, "PROXYSERVER"); } }

        public string ProxyPort { get; set; }

        /// <summary>
        /// Parsed the same way as RTimeout: an empty result throws FormatException, while a null
        /// one gives 0.
        /// </summary>
        public int RProxyPort { get { return Convert.ToInt32(RFilter(ProxyPort, "PROXYPORT"), CultureInfo.InvariantCulture); } }

        public string ProxyUsername { get; set; }

        public string ProxyPassword { get; set; }
    }
}
