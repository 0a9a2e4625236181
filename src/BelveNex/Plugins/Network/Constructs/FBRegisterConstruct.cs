using System;
using BelveNex.Plugins.Network.Actions;
using Facebook;

namespace BelveNex.Plugins.Network.Constructs
{
    /// <summary>
    /// What a sign-in window needs and leaves behind: the app, the sign-in address's parts, the
    /// proxy, and the sign-in result.
    /// </summary>
    public class FBRegisterConstruct
    {
        public string AppID { get; set; }
        public string AppSecret { get; set; }
        public string redirect_uri { get; set; }
        public string response_type { get; set; }
        public string display { get; set; }
        public string Permissions { get; set; }
        public Uri login_url { get; set; }

        public string UserEmail { get; set; }
        public string UserPassword { get; set; }
        public bool bExtendToken { get; set; }

        public SlimProxyType ProxyType { get; set; }
        public string ProxyServer { get; set; }
        public string ProxyPort { get; set; }
        public bool bUseAuth { get; set; }
        public string ProxyUser { get; set; }
        public string ProxyPassword { get; set; }

        /// <summary>The client the window signs in with.</summary>
        public FacebookClient _fbClient { get; set; }

        public FacebookOAuthResult OAuthRslt { get; set; }

        public FacebookErrors ErrorReturn { get; set; }
    }
}
