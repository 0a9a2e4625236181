/*
 * Adds the HTTP activity texts to R: progress lines for each request method and for defining and
 * ending sessions, and the errors a request can report.
 */
namespace BelveNex.Resources.Plugins.Network
{
    public static partial class R
    {
        public static string ActivityRunningHttpGet_File = "Getting {0} into the file '{1}'.";
        public static string ActivityRunningHttpGet_Var = "Getting {0} into the variable '{1}'.";
        /// <summary>
        /// Post, Put and Patch each take three arguments in the same order, with the target address
        /// last in {2}. Post_Field takes only the address, in {0}.
        /// </summary>
        public static string ActivityRunningHttpPost = "Posting {0} '{1}' to {2}.";
        public static string ActivityRunningHttpPost_Field = "Posting fields to {0}.";
        public static string ActivityRunningHttpPut = "Putting {0} '{1}' to {2}.";
        public static string ActivityRunningHttpPatch = "Patching {0} '{1}' to {2}.";
        public static string ActivityRunningHttpDelete = "Deleting {0}.";
        public static string ActivityRunningHttpHead = "Getting the headers of {0}.";
        public static string ActivityRunningHttpOptions = "Getting the options of {0}.";
        public static string ActivityRunningHttpTrace = "Tracing {0}.";
        public static string ActivityRunningHTTPDefine = "Defining the HTTP session '{0}'.";
        public static string ActivityRunningHTTPEndSession = "Ending the HTTP session '{0}'.";
        public static string ActivityHTTPEndSessionRemovingPersist = "Removing the stored sign-in token.";
        /// <summary>
        /// Both file errors put the file name inside single quotes, so an empty name shows as ''.
        /// </summary>
        public static string ErrorFileAlreadyExist_f = "The file '{0}' already exists.";
        public static string ErrorFileNotExist_f = "The file '{0}' does not exist.";
        /// <summary>
        /// Wraps an inner reason in {0}. ErrorTimeout and the proxy and connection texts below take
        /// no argument.
        /// </summary>
        public static string ErrorHttpFailed_f = "The HTTP request failed: {0}";
        public static string ErrorTimeout = "The connection timed out.";
        public static string ErrorWrongProxySetting = "The proxy settings are wrong: the proxy could not be reached.";
        public static string ErrorCouldNotConnecttoRemoteServer = "Could not connect to the remote server.";
    }
}
