// Stand-in for the Facebook client library's errors (the library is not served by any
// registry).
using System;

namespace Facebook
{
    /// <summary>The graph service refused a call.</summary>
    public class FacebookApiException : Exception
    {
        public FacebookApiException(string message) : base(message) { }
    }

    /// <summary>The graph service refused the access token (expired or not valid).</summary>
    public class FacebookOAuthException : FacebookApiException
    {
        public FacebookOAuthException(string message) : base(message) { }
    }
}
