// Stand-in for the Facebook client library's sign-in result (the library is not served by any
// registry).
namespace Facebook
{
    /// <summary>What a sign-in callback address carried: a token, or an error.</summary>
    public class FacebookOAuthResult
    {
        internal FacebookOAuthResult(string accessToken)
        {
            AccessToken = accessToken;
        }

        public string AccessToken { get; private set; }

        public bool IsSuccess
        {
            get { return !string.IsNullOrEmpty(AccessToken); }
        }
    }
}
