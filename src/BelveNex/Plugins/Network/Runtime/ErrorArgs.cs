/*
 * Holds extra details that the Twitter runtimes fill in, such as a status id or a user name, and
 * pass to GetException together with a request result.
 */
namespace BelveNex.Plugins.Network.Runtime {
    /// <summary>
    /// Plain holder; a property left unset stays null.
    /// </summary>
    public class ErrorArgs {
        
        private string certError;
        
        private string statusId;
        
        private string user;
        
        public string CertError {
            get {
                return this.certError;
            }
            set {
                this.certError = value;
            }
        }
        
        public string StatusId {
            get {
                return this.statusId;
            }
            set {
                this.statusId = value;
            }
        }
        
        public string User {
            get {
                return this.user;
            }
            set {
                this.user = value;
            }
        }
    }
}
