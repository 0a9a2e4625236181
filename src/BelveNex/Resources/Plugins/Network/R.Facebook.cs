/*
 * Adds the Facebook texts to R. FacebookWebbrowserForm shows several of them during the sign-in
 * where the user pastes an address.
 */
namespace BelveNex.Resources.Plugins.Network
{
    public static partial class R
    {
        public static string ErrorFacebookNoAccount = "No Facebook account is stored; sign in first or turn on automatic token extension.";
        public static string ErrorCreateSession = "The Facebook session does not exist; create it first.";
        public static string ErrorFacebookNullValue = "The session name is empty.";
        public static string ErrorFacebookFailed = "The Facebook sign-in failed.";
        public static string ErrorFacebookSaveToken = "The access token could not be saved.";
        public static string ErrorFacebookRequest_f = "The Facebook request failed: {0}";
        /// <summary>
        /// Shown when the pasted text is not an absolute address or the Facebook client cannot
        /// parse it as a sign-in callback. The form then stays open for another try.
        /// </summary>
        public static string ErrorFacebookNotCallback = "This is not the address the sign-in ended on.";
        public static string LogFacebookGetTokenSuccess = "The access token was saved.";
        /// <summary>
        /// FacebookWebbrowserForm.SaveToken formats this with the email read from the token's
        /// account, which fills both {0}. The meanings given here for Yes, No and Cancel must match
        /// that method's branches.
        /// </summary>
        public static string LogFacebookTokenWithDifferentEmail = "The token belongs to {0}, not to the account's email. Yes stores it under {0}, No under the account's email, Cancel stores nothing.";
        public static string LogFacebookStatusPosted_f = "Posted status {0}.";
        public static string LogFacebookPhotoUploaded_f = "Uploaded {0} as photo {1}.";
        public static string FacebookFormSignIn = "Open this address in a browser and sign in:";
        public static string FacebookFormCallback = "Paste the address the browser ended on:";
    }
}
