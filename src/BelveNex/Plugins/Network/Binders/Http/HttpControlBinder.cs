/*
 * Holds the settings that every HTTP step shares, as the raw text the step gives. The R-prefixed
 * properties turn that text into runtime values through the base class's Evaluate and RFilter, and
 * some of them also parse it. The constructor supplies a default version and timeout and empty
 * header and cookie lists, so children can be added without null checks. The method-specific
 * binders derive from this class and add their own fields.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using BelveNex.Plugins.Network.Actions;
using BelveNex.Plugins.Network.Data;
using BelveNex.Plugins.Runtime;

namespace BelveNex.Plugins.Network.Binders.Http
{
    /// <summary>
    /// The settings every HTTP step shares: address, results, headers, cookies, proxy, sign-in and
    /// connection options.
    /// </summary>
    public class HttpControlBinder : ActivityBinder
    {
        public HttpControlBinder()
        {
            HeadersCollection = new List<Header>();
            CookiesCollection = new List<Cookie>();
            // These defaults hold until the step sets its own values; with Timeout left at "60",
            // RTimeout returns 60 seconds.
            Version = "1.1";
            Timeout = "60";
        }

        public string Url { get; set; }

        public string RUrl
        {
            get { return RFilter(Url, "Url"); }
        }

        public string ResultVariable { get; set; }

        public string ResultDataset { get; set; }

        /// <summary>The &lt;Header&gt; children.</summary>
        public List<Header> HeadersCollection { get; set; }

        /// <summary>The &lt;Cookie&gt; children.</summary>
        public List<Cookie> CookiesCollection { get; set; }

        public ProxyType ProxyType { get; set; }

        public string ProxyServer { get; set; }

        public string RProxyServer
        {
            get { return Evaluate(ProxyServer); }
        }

        public string ProxyPort { get; set; }

        /// <summary>The proxy port; 0 when none is given.</summary>
        public int RProxyPort
        {
            get
            {
                // Evaluation happens before the empty check, so a proxy port expression that
                // evaluates to empty text also counts as no port.
                string port = Evaluate(ProxyPort);
                // Empty or null gives 0; other text is parsed with the invariant culture, so
                // "8080" gives 8080 and non-numeric text throws FormatException.
                return String.IsNullOrEmpty(port) ? 0 : Convert.ToInt32(port, CultureInfo.InvariantCulture);
            }
        }

        public string ProxyUsername { get; set; }

        public string ProxyPassword { get; set; }

        public AuthenticationType Authentication { get; set; }

        public string Username { get; set; }

        public string RUsername
        {
            get { return Evaluate(Username); }
        }

        public string Password { get; set; }

        /// <summary>The HTTP version, "1.0" or "1.1".</summary>
        public string Version { get; set; }

        /// <summary>The TLS version, a SecurityProtocolType name such as Tls12; empty keeps the system's.</summary>
        public string SSLVersion { get; set; }

        public string ContentType { get; set; }

        /// <summary>The timeout in seconds.</summary>
        public string Timeout { get; set; }

        public int RTimeout
        {
            // Unlike RProxyPort, there is no empty fallback here: the filtered text is parsed
            // directly, so an empty result throws FormatException.
            get { return Convert.ToInt32(RFilter(Timeout, "Timeout"), CultureInfo.InvariantCulture); }
        }

        public string UserAgent { get; set; }

        public CookieFilter Cookie { get; set; }

        public string CookieFile { get; set; }

        public string RCookieFile
        {
            get { return Evaluate(CookieFile); }
        }

        public bool OverwriteCookieFile { get; set; }

        public bool IgnoreInvalidCertificate { get; set; }

        /// <summary>The client certificate file.</summary>
        public string Certificate { get; set; }

        public string CertificatePassPhrase { get; set; }

        public bool EncodeUrl { get; set; }
    }
}
