using BelveNex.Plugins.Network.Actions;
using BelveNex.Plugins.Runtime;

namespace BelveNex.Plugins.Network.Binders.Facebook
{
    /// <summary>
    /// The account fields every Facebook activity has: the user's sign-in, the app key, the page,
    /// and where the account comes from (the step, or a session by name).
    /// </summary>
    public abstract class FacebookControlBinder : ActivityBinder
    {
        public string UserEmail { get; set; }
        public string UserPassword { get; set; }
        public string AppID { get; set; }
        public string AppSecret { get; set; }
        public string PageID { get; set; }
        public KeyMode KeyType { get; set; }

        /// <summary>Renew an expired token by signing in again (AUTOEXTENDTOKEN).</summary>
        public bool AutoExtendToken { get; set; }

        public bool bAutoExtendToken
        {
            get { return AutoExtendToken; }
        }

        public ConnectionType Provider { get; set; }
        public string SessionName { get; set; }
    }
}
