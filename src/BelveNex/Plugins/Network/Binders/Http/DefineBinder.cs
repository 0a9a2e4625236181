using BelveNex.Plugins.Network.Constructs;

namespace BelveNex.Plugins.Network.Binders.Http
{
    /// <summary>
    /// The settings of an HTTP session: the shared ones, the base address and the OAuth 2.0 web
    /// app sign-in.
    /// </summary>
    public class DefineBinder : HttpControlBinder
    {
        public string BaseUrl { get; set; }

        public string RBaseUrl
        {
            get { return Evaluate(BaseUrl); }
        }

        public string ClientId { get; set; }

        public string ClientSecret { get; set; }

        public string AuthorizationUrl { get; set; }

        public string TokenUrl { get; set; }

        public string RedirectUrl { get; set; }

        public string Scope { get; set; }

        /// <summary>Keeps the sign-in token under the app data folder, by <see cref="Guid"/>.</summary>
        public bool Persist { get; set; }

        public string Guid { get; set; }

        /// <summary>The sign-in settings, evaluated.</summary>
        public OAuthConstruct ROAuthConstruct
        {
            get
            {
                OAuthConstruct construct = new OAuthConstruct();
                construct.ClientId = Evaluate(ClientId);
                construct.ClientSecret = Evaluate(ClientSecret);
                construct.AuthorizationUrl = Evaluate(AuthorizationUrl);
                construct.TokenUrl = Evaluate(TokenUrl);
                construct.RedirectUrl = Evaluate(RedirectUrl);
                construct.Scope = Evaluate(Scope);
                construct.IsPersist = Persist;
                construct.Guid = Evaluate(Guid);
                return construct;
            }
        }
    }
}
