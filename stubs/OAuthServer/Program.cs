// Stand-in for an OAuth 2.0 sign-in service (authorization server, authorization code grant):
// /authorize approves at once and returns the browser to redirect_uri with a new code and the
// state; /token exchanges a code it issued (once, for the same redirect_uri) for a new bearer
// token. Issued tokens are appended to STUBS_DATA/oauth/tokens.txt.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Web;
using BelveNex.Stubs;

namespace OAuthServer
{
    public static class Program
    {
        /// <summary>Usage: OAuthServer PORT. Serves http://127.0.0.1:PORT/ until stopped.</summary>
        public static void Main(string[] args)
        {
            Dictionary<string, string> codes = new Dictionary<string, string>();
            string tokens = StubsData.Folder("oauth", "tokens.txt");
            Directory.CreateDirectory(Path.GetDirectoryName(tokens));
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(string.Format("http://127.0.0.1:{0}/", args[0]));
            listener.Start();
            Console.WriteLine("Listening on http://127.0.0.1:{0}/", args[0]);
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                HttpListenerRequest request = context.Request;
                HttpListenerResponse response = context.Response;
                string answer = string.Empty;
                // No response_type or client_id check is made; any request to /authorize with a
                // redirect_uri gets a code.
                if (request.Url.AbsolutePath == "/authorize" && !string.IsNullOrEmpty(request.QueryString["redirect_uri"]))
                {
                    string code = Guid.NewGuid().ToString("N");
                    string redirect = request.QueryString["redirect_uri"];
                    codes[code] = redirect;
                    response.Redirect(string.Format("{0}{1}code={2}&state={3}", redirect, redirect.Contains("?") ? "&" : "?",
                        code, HttpUtility.UrlEncode(request.QueryString["state"])));
                }
                else if (request.Url.AbsolutePath == "/token" && request.HttpMethod == "POST")
                {
                    string body;
                    using (StreamReader reader = new StreamReader(request.InputStream))
                        body = reader.ReadToEnd();
                    var form = HttpUtility.ParseQueryString(body);
                    string redirect;
                    string code = form["code"] ?? string.Empty;
                    // Only grant_type, code and redirect_uri are checked; client_id and client
                    // credentials are ignored, whereas RFC 6749 binds a code to the client it was
                    // issued to and requires confidential clients to authenticate.
                    if (form["grant_type"] == "authorization_code" && codes.TryGetValue(code, out redirect) && redirect == form["redirect_uri"])
                    {
                        codes.Remove(code);
                        string token = Guid.NewGuid().ToString("N");
                        File.AppendAllLines(tokens, new[] { token });
                        answer = "{\"access_token\":\"" + token + "\",\"token_type\":\"Bearer\",\"expires_in\":3600}";
                    }
                    else
                    {
                        response.StatusCode = 400;
                        answer = "{\"error\":\"invalid_grant\"}";
                    }
                    response.ContentType = "application/json";
                }
                else
                {
                    response.StatusCode = 404;
                }
                byte[] bytes = Encoding.UTF8.GetBytes(answer);
                response.OutputStream.Write(bytes, 0, bytes.Length);
                response.Close();
            }
        }
    }
}
