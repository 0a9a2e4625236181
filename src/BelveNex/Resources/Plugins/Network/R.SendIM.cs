/*
 * Adds to R the instant-message texts: the sending progress line and the errors for the account
 * form, the port check, sign-in, session binding and the connection.
 */
namespace BelveNex.Resources.Plugins.Network
{
    public static partial class R
    {
        public static string ActivityRunningSendIMSendingMessage = "Sending '{0}' to {1} through {2}.";
        public static string ErrorSendIMSendMessageError = "The message could not be sent: {0}";
        /// <summary>
        /// Utilities.CheckServicePort passes the service type, the port and the server, in the
        /// order of {0}, {1} and {2}.
        /// </summary>
        public static string ErrorSendIMPortBlocked_f = "The {0} port {1} on {2} is closed.";
        public static string ErrorSendIMAccount_f = "The account '{0}' is not of the form user@domain.";
        public static string ErrorSendIMSignInRefused_f = "The sign-in was refused ({0}).";
        public static string ErrorSendIMNoPlainAuth = "The server does not allow plain sign-in.";
        public static string ErrorSendIMBindFailed = "The server refused a resource for the session.";
        public static string ErrorSendIMConnectionClosed = "The server closed the connection.";
    }
}
