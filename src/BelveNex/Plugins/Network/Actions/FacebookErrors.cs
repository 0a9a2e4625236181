/*
 * Lists the outcomes that the Facebook activities report, each carrying the message shown for it
 * through its Label attribute.
 */
namespace BelveNex.Plugins.Network.Actions
{
    /// <summary>
    /// Results and error codes of the Facebook activities; each label is the text shown for it.
    /// </summary>
    public enum FacebookErrors
    {
        /// <summary>
        /// NoError is the first member, so its value is 0 and it is what an unset FacebookErrors
        /// value holds.
        /// </summary>
        [Label("No error.")]
        NoError,
        [Label("The access token could not be extended.")]
        ErrorTokenExtend,
        [Label("The session does not exist.")]
        ErrorNoSession,
        [Label("No Facebook account is stored.")]
        NoAccount,
        [Label("The session could not be found.")]
        CreateSessionFailed,
        [Label("Couldn't find an account.")]
        COULDNT_FIND_AN_ACCOUNT,
        [Label("The session variable does not exist.")]
        VARIABLE_NOT_EXISTS,
        [Label("The session name is not a valid variable name.")]
        INVALID_VARIABLE_NAME,
        [Label("No access token was obtained from the sign-in.")]
        AccessTokenFailed,
        /// <summary>
        /// Covers a token that has expired or is not valid, unlike AccessTokenFailed, where the
        /// sign-in returned no token.
        /// </summary>
        [Label("The access token has expired or is not valid; sign in again.")]
        OAuthExceptionExpiredError,
        [Label("The Facebook request failed.")]
        FacebookFailed
    }
}
