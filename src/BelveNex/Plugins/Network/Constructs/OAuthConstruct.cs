namespace BelveNex.Plugins.Network.Constructs
{
    /// <summary>
    /// The OAuth 2.0 web app sign-in (authorization code) of an HTTP session.
    /// </summary>
    public class OAuthConstruct
    {
        public string ClientId { get; set; }

        public string ClientSecret { get; set; }

        /// <summary>The sign-in address the browser opens.</summary>
        public string AuthorizationUrl { get; set; }

        /// <summary>The address where the code is exchanged for a token.</summary>
        public string TokenUrl { get; set; }

        /// <summary>The loopback address the sign-in returns to.</summary>
        public string RedirectUrl { get; set; }

        public string Scope { get; set; }

        /// <summary>Keeps the token in HTTPActionToken/&lt;Guid&gt;.txt under the app data folder.</summary>
        public bool IsPersist { get; set; }

        public string Guid { get; set; }
    }
}
