using System.Collections.Specialized;
using BelveNex.Plugins.Network.Actions;

namespace BelveNex.Plugins.Network.Constructs
{
    /// <summary>
    /// The settings of an HTTP request, or of a session that later requests use.
    /// </summary>
    public class HttpConstruct
    {
        public AuthenticationType AuthenticationType { get; set; }

        public string Username { get; set; }

        public string Password { get; set; }

        /// <summary>The HTTP version, "1.0" or "1.1".</summary>
        public string Version { get; set; }

        /// <summary>A <see cref="System.Net.SecurityProtocolType"/> name such as Tls12; empty keeps the system's.</summary>
        public string SSLProtocolVersion { get; set; }

        public string ContentType { get; set; }

        /// <summary>The timeout in seconds; 0 keeps the default.</summary>
        public int Timeout { get; set; }

        public string UserAgent { get; set; }

        public CookieFilter Cookie { get; set; }

        /// <summary>A file of name=value lines, read before the request and written after it.</summary>
        public string CookieFile { get; set; }

        public bool OverwriteCookieFile { get; set; }

        public bool IgnoreServerCertificate { get; set; }

        /// <summary>The client certificate file.</summary>
        public string Certificate { get; set; }

        public string Passphrase { get; set; }

        public ProxyConstruct Proxy { get; set; }

        public bool EncodeUrl { get; set; }

        public NameValueCollection Headers { get; set; }

        public NameValueCollection Cookies { get; set; }

        /// <summary>The form fields of a POST.</summary>
        public NameValueCollection Fields { get; set; }

        public bool ReturnData { get; set; }

        public bool ReturnDataset { get; set; }

        /// <summary>The file that receives the body; empty for none.</summary>
        public string OutputFile { get; set; }

        /// <summary>The address that a session puts before the URL of a Patch step using it.</summary>
        public string BaseUrl { get; set; }

        public OAuthConstruct OAuthConstruct { get; set; }

        /// <summary>The token address's answer (JSON) after an OAuth 2.0 sign-in.</summary>
        public string OAuth2Response { get; set; }

        /// <summary>A copy with its own headers, so that a step can add headers to a session's copy.</summary>
        public HttpConstruct Clone()
        {
            HttpConstruct copy = (HttpConstruct)MemberwiseClone();
            copy.Headers = new NameValueCollection(Headers);
            return copy;
        }
    }
}
