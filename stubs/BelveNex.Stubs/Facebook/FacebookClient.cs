// Stand-in for the Facebook client library's client (the library is not served by any registry
// and the service can't be had): graph calls are answered from the store under STUBS_DATA (see
// Graph.cs); sign-in addresses are built and parsed as the service's dialog uses them.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Reflection;
using System.Text;
using System.Web;

namespace Facebook
{
    /// <summary>Calls the graph with an access token.</summary>
    public class FacebookClient
    {
        private const string GraphAddress = "https://graph.facebook.com/";
        private const string DialogAddress = "https://www.facebook.com/dialog/oauth";

        public FacebookClient()
        {
        }

        public FacebookClient(string accessToken)
        {
            AccessToken = accessToken;
        }

        public string AccessToken { get; set; }

        /// <summary>Makes the web request of each call (proxy, credentials).</summary>
        public Func<Uri, HttpWebRequestWrapper> HttpWebRequestFactory { get; set; }

        public object Get(string path)
        {
            return Get(path, null);
        }

        public object Get(string path, object parameters)
        {
            return Call(false, path, parameters);
        }

        public object Post(string path, object parameters)
        {
            return Call(true, path, parameters);
        }

        /// <summary>The sign-in dialog's address with the given parameters (client_id, redirect_uri, scope, ...).</summary>
        public Uri GetLoginUrl(object parameters)
        {
            StringBuilder query = new StringBuilder();
            foreach (KeyValuePair<string, object> p in Parameters(parameters))
            {
                query.Append(query.Length == 0 ? '?' : '&').Append(p.Key).Append('=');
                query.Append(Uri.EscapeDataString(Convert.ToString(p.Value)));
            }
            return new Uri(DialogAddress + query);
        }

        /// <summary>
        /// True when the address is a sign-in callback: its fragment or query holds access_token
        /// or error.
        /// </summary>
        public bool TryParseOAuthCallbackUrl(Uri url, out FacebookOAuthResult result)
        {
            result = null;
            string part = string.IsNullOrEmpty(url.Fragment) ? url.Query : url.Fragment;
            NameValueCollection values = HttpUtility.ParseQueryString(part.TrimStart('#', '?'));
            if (values["access_token"] == null && values["error"] == null)
                return false;
            result = new FacebookOAuthResult(values["access_token"]);
            return true;
        }

        private object Call(bool post, string path, object parameters)
        {
            // The factory is called as for a real call (a bad proxy setting fails here), but the
            // request is never sent: the answer comes from the store.
            if (HttpWebRequestFactory != null)
                HttpWebRequestFactory(new Uri(GraphAddress + path.TrimStart('/')));
            return Graph.Call(post, AccessToken, path, Parameters(parameters));
        }

        private static IDictionary<string, object> Parameters(object parameters)
        {
            IDictionary<string, object> values = parameters as IDictionary<string, object>;
            if (values != null)
                return values;
            values = new Dictionary<string, object>();
            if (parameters != null)
            {
                foreach (PropertyInfo p in parameters.GetType().GetProperties())
                    values[p.Name] = p.GetValue(parameters);
            }
            return values;
        }
    }
}
