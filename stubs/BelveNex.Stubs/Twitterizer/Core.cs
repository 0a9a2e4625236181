// Stand-in for the Twitterizer client library (not served by any registry): the tokens, the
// response and its result, and the collections that the calls answer with.
using System.Collections.Generic;
using System.Net;

namespace Twitterizer
{
    /// <summary>The application's consumer pair and the account's access tokens; the stand-in finds the account by AccessToken.</summary>
    public class OAuthTokens
    {
        public string AccessToken { get; set; }

        public string AccessTokenSecret { get; set; }

        public string ConsumerKey { get; set; }

        public string ConsumerSecret { get; set; }

        public WebProxy Proxy { get; set; }

        public bool EnableSSL { get; set; }
    }

    /// <summary>How a request ended; an unset result reads as Success.</summary>
    public enum RequestResult
    {
        Success,
        FileNotFound,
        Unauthorized,
        BadRequest
    }

    /// <summary>A call's answer: its result, the object it returned and the answer's text.</summary>
    public class TwitterResponse<T>
    {
        public RequestResult Result { get; set; }

        public T ResponseObject { get; set; }

        public string Content { get; set; }
    }

    public class TwitterStatusCollection : List<TwitterStatus>
    {
    }

    public class TwitterUserCollection : List<TwitterUser>
    {
    }

    public class TwitterDirectMessageCollection : List<TwitterDirectMessage>
    {
    }

    /// <summary>User IDs, as the friends and followers lists answer them.</summary>
    public class TwitterIdCollection : List<decimal>
    {
        public TwitterIdCollection(IEnumerable<decimal> ids) : base(ids)
        {
        }
    }
}
