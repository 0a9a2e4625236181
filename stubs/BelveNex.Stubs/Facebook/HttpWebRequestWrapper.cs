// Stand-in for the Facebook client library's request wrapper (the library is not served by any
// registry): the request that a client's HttpWebRequestFactory makes for each call.
using System.Net;

namespace Facebook
{
    /// <summary>Wraps the web request of one graph call; proxy and credentials go to it.</summary>
    public class HttpWebRequestWrapper
    {
        private readonly HttpWebRequest request;

        public HttpWebRequestWrapper(HttpWebRequest request)
        {
            this.request = request;
        }

        public IWebProxy Proxy
        {
            get { return request.Proxy; }
            set { request.Proxy = value; }
        }

        public ICredentials Credentials
        {
            get { return request.Credentials; }
            set { request.Credentials = value; }
        }
    }
}
