/*
 * Sends the HTTP activities' requests using one construct's settings and records each exchange.
 * Init should run first: it sets the TLS version, loads the cookie file and, where needed, signs
 * in, which stores the token in the construct. Each public method builds a body and calls Send.
 * Send builds the request with Create, adds cookies, authorization and headers, and passes the
 * response to Receive. Receive records the headers, the body, the output file and the cookie file.
 * A failing WebException goes through Translate. The cookie container and the log live as long as
 * the client, so later requests see earlier state.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Web;
using System.Web.Script.Serialization;
using BelveNex.Plugins.Network.Actions;
using BelveNex.Plugins.Network.Constructs;
using BelveNex.Utilities.v11;

namespace BelveNex.Plugins.Network.Http
{
    /// <summary>
    /// Sends the requests of the HTTP activities with the settings of an <see cref="HttpConstruct"/>
    /// and keeps what was sent and received. Failures are reported in the words that the runtimes
    /// translate: "Connection timeout", "Connection error &lt;code&gt;: ..." (11004 for a failed name
    /// lookup, -1 for a proxy failure) and an untrusted server certificate in <see cref="CertError"/>.
    /// </summary>
    public class HttpClient
    {
        /// <summary>The settings the client was made with; a sign-in keeps its answer here.</summary>
        public HttpConstruct serverConstruct;

        /// <summary>
        /// Every request of this client uses this container. Send adds the file's and the
        /// construct's cookies to it each time. Because each request is handed the container,
        /// cookies set by one response go out with later requests to matching addresses.
        /// </summary>
        private readonly CookieContainer cookies = new CookieContainer();

        /// <summary>
        /// Filled by Init from the cookie file. Set keeps only the last value when a name appears
        /// more than once.
        /// </summary>
        private readonly NameValueCollection fileCookies = new NameValueCollection();

        /// <summary>
        /// Grows with every request and is never cleared, so Log covers all exchanges of this
        /// client.
        /// </summary>
        private readonly StringBuilder log = new StringBuilder();

        public HttpClient(HttpConstruct construct)
        {
            // The construct is kept by reference. SignIn writes OAuth2Response back into it, and
            // later Sends read the bearer token from there.
            serverConstruct = construct;
        }

        /// <summary>The body received, when data or a dataset was asked for.</summary>
        public string ResultData { get; private set; }

        public string RequestHeader { get; private set; }

        public string RequestCookies { get; private set; }

        public string ResponseHeader { get; private set; }

        public string ResponseCookies { get; private set; }

        /// <summary>The lines of the exchange: request, status, size.</summary>
        public string Log
        {
            get { return log.ToString(); }
        }

        /// <summary>Why the server certificate was refused; null when it was not.</summary>
        public string CertError { get; private set; }

        /// <summary>
        /// Requires both a filter other than None and a path. It controls reading the file in Init
        /// and writing it in Receive.
        /// </summary>
        private bool UsesCookieFile
        {
            get { return serverConstruct.Cookie != CookieFilter.None && !String.IsNullOrEmpty(serverConstruct.CookieFile); }
        }

        /// <summary>
        /// Sets the TLS version, reads the cookie file and, for an OAuth 2.0 web app sign-in that
        /// has no token yet, signs in.
        /// </summary>
        public void Init()
        {
            // The name is parsed without regard to case, and one that SecurityProtocolType lacks
            // throws. The setting is process-wide, so it applies to every later request in the
            // process.
            if (!String.IsNullOrEmpty(serverConstruct.SSLProtocolVersion))
                ServicePointManager.SecurityProtocol = (SecurityProtocolType)Enum.Parse(typeof(SecurityProtocolType), serverConstruct.SSLProtocolVersion, true);

            if (UsesCookieFile && File.Exists(serverConstruct.CookieFile))
            {
                foreach (string line in File.ReadAllLines(serverConstruct.CookieFile))
                {
                    // The line is split at the first '=', so "sid=a=b" gives name "sid" and value
                    // "a=b". Lines with no '=', or with '=' first, are skipped.
                    int i = line.IndexOf('=');
                    if (i > 0)
                        fileCookies.Set(line.Substring(0, i).Trim(), line.Substring(i + 1).Trim());
                }
            }

            // Sign-in runs only when no answer is held yet. A construct that already carries
            // OAuth2Response reuses it.
            if (serverConstruct.AuthenticationType == AuthenticationType.OAuth20WebApp && serverConstruct.OAuthConstruct != null
                && String.IsNullOrEmpty(serverConstruct.OAuth2Response))
                SignIn(serverConstruct.OAuthConstruct);
        }

        public void HttpGet(string url)
        {
            Send("GET", url, null, null);
        }

        public void HttpDelete(string url)
        {
            Send("DELETE", url, null, null);
        }

        public void HttpHead(string url)
        {
            Send("HEAD", url, null, null);
        }

        public void HttpOptions(string url)
        {
            Send("OPTIONS", url, null, null);
        }

        public void HttpTrace(string url)
        {
            Send("TRACE", url, null, null);
        }

        /// <summary>Sends the file at <paramref name="data"/> for fromFile, else the data itself.</summary>
        public void HttpPut(string url, string data, PutType type)
        {
            Send("PUT", url, Body(data, type == PutType.fromFile), null);
        }

        /// <summary>Sends the file at <paramref name="data"/> for File, else the data itself.</summary>
        public void HttpPatch(string url, string data, PatchType type)
        {
            Send("PATCH", url, Body(data, type == PatchType.File), null);
        }

        /// <summary>
        /// Sends the data as the body (content), or the fields as a form, with the file at
        /// <paramref name="data"/> under <paramref name="fileField"/> when one is named
        /// (nameValueFile); with <paramref name="queryString"/> the fields go in the address.
        /// </summary>
        public void HttpPost(string url, string data, string fileField, PostType type, bool queryString)
        {
            // A null Fields collection is treated as having no fields.
            NameValueCollection fields = serverConstruct.Fields ?? new NameValueCollection();
            // Keys with several values are flattened into one pair per value, so key "t" with
            // values "x" and "y" gives two pairs.
            var pairs = fields.AllKeys.SelectMany(k => fields.GetValues(k).Select(v => new KeyValuePair<string, string>(k, v))).ToList();
            // Example: a="1 2" and b="x&y" become "a=1+2&b=x%26y".
            string form = String.Join("&", pairs.Select(p => HttpUtility.UrlEncode(p.Key) + "=" + HttpUtility.UrlEncode(p.Value)));
            if (queryString)
            {
                if (form.Length > 0)
                    url += (url.Contains("?") ? "&" : "?") + form;
                // After the fields move into the address, the multipart body carries no field
                // parts and the form body is empty.
                form = String.Empty;
                pairs.Clear();
            }

            // The data goes out as-is. The content type is passed as null, so Send falls back to
            // the construct's ContentType.
            if (type == PostType.content)
            {
                Send("POST", url, Body(data, false), null);
            }
            else if (!String.IsNullOrEmpty(fileField) && !String.IsNullOrEmpty(data))
            {
                // The boundary is a fixed prefix plus the 32 hex digits of a new GUID.
                string boundary = "----BelveNex" + Guid.NewGuid().ToString("N");
                using (MemoryStream body = new MemoryStream())
                {
                    Action<string> write = text => { byte[] b = Encoding.UTF8.GetBytes(text); body.Write(b, 0, b.Length); };
                    // Each field becomes its own part, written before the file part.
                    foreach (KeyValuePair<string, string> p in pairs)
                        write(String.Format("--{0}\r\nContent-Disposition: form-data; name=\"{1}\"\r\n\r\n{2}\r\n", boundary, p.Key, p.Value));
                    // The part's file name is taken from the path's last segment, so "C:\in\a.csv"
                    // is sent as "a.csv".
                    write(String.Format("--{0}\r\nContent-Disposition: form-data; name=\"{1}\"; filename=\"{2}\"\r\nContent-Type: application/octet-stream\r\n\r\n",
                        boundary, fileField, Path.GetFileName(data)));
                    byte[] file = File.ReadAllBytes(data);
                    body.Write(file, 0, file.Length);
                    // The closing boundary ends with "--". The whole body is built in memory
                    // before sending.
                    write(String.Format("\r\n--{0}--\r\n", boundary));
                    Send("POST", url, body.ToArray(), "multipart/form-data; boundary=" + boundary);
                }
            }
            else
            {
                // With no fields, or with the fields moved into the address, this sends an empty
                // body with the form content type.
                Send("POST", url, Encoding.UTF8.GetBytes(form), "application/x-www-form-urlencoded");
            }
        }

        private static byte[] Body(string data, bool fromFile)
        {
            // Text is encoded as UTF-8 with no byte order mark, and null text gives an empty body.
            return fromFile ? File.ReadAllBytes(data) : Encoding.UTF8.GetBytes(data ?? String.Empty);
        }

        /// <summary>A request with the connection settings: version, timeout, proxy, certificates.</summary>
        private HttpWebRequest Create(string method, string url)
        {
            HttpConstruct c = serverConstruct;
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(new Uri(c.EncodeUrl ? Uri.EscapeUriString(url) : url));
            request.Method = method;
            // Any version other than "1.0" gives HTTP 1.1.
            request.ProtocolVersion = c.Version == "1.0" ? HttpVersion.Version10 : HttpVersion.Version11;
            // The timeout is given in seconds: 30 becomes 30000 ms, for both the response wait and
            // reads and writes. Zero or less keeps the framework defaults.
            if (c.Timeout > 0)
                request.Timeout = request.ReadWriteTimeout = c.Timeout * 1000;
            if (!String.IsNullOrEmpty(c.UserAgent))
                request.UserAgent = c.UserAgent;
            request.Proxy = CreateProxy(c.Proxy);
            // The callback is set on each request, and it records a refusal in CertError.
            request.ServerCertificateValidationCallback = CheckCertificate;
            if (!String.IsNullOrEmpty(c.Certificate))
                request.ClientCertificates.Add(new X509Certificate2(c.Certificate, c.Passphrase));
            return request;
        }

        private void Send(string method, string url, byte[] body, string contentType)
        {
            HttpConstruct c = serverConstruct;
            HttpWebRequest request = Create(method, url);
            Uri uri = request.RequestUri;
            // A type passed in by HttpPost overrides the construct's ContentType.
            contentType = contentType ?? c.ContentType;
            if (!String.IsNullOrEmpty(contentType))
                request.ContentType = contentType;

            // The construct's cookies are added after the file's. When a cookie has the same name,
            // domain and path, the container replaces it, so the construct's value is the one
            // sent.
            foreach (NameValueCollection list in new[] { fileCookies, c.Cookies })
            {
                if (list != null)
                {
                    foreach (string name in list.AllKeys)
                        cookies.Add(uri, new System.Net.Cookie(name, list[name]));
                }
            }
            // With a container attached, cookies the response sets are stored in it for later
            // requests.
            request.CookieContainer = cookies;

            // Example: user "ann" with password "pw" gives "Basic YW5uOnB3".
            if (c.AuthenticationType == AuthenticationType.Basic)
                request.Headers[HttpRequestHeader.Authorization] = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(c.Username + ":" + c.Password));
            else if (c.AuthenticationType == AuthenticationType.OAuth20WebApp && !String.IsNullOrEmpty(c.OAuth2Response))
                request.Headers[HttpRequestHeader.Authorization] = "Bearer " + AccessToken(c.OAuth2Response);

            if (c.Headers != null)
            {
                // Each value goes through SetHeader. Ordinary names accumulate values, while names
                // mapped to properties keep only the last value.
                foreach (string name in c.Headers.AllKeys)
                {
                    foreach (string value in c.Headers.GetValues(name))
                        SetHeader(request, name, value);
                }
            }

            // Recorded before sending, so it shows cookies held from earlier responses as well.
            RequestCookies = cookies.GetCookieHeader(uri);
            log.AppendLine(method + " " + uri);
            try
            {
                // ContentLength has to be set before the request stream is opened. Requests with
                // no body never open one.
                if (body != null)
                {
                    request.ContentLength = body.Length;
                    using (Stream stream = request.GetRequestStream())
                        stream.Write(body, 0, body.Length);
                }
                // GetResponse throws a WebException for error statuses such as 404, so those reach
                // the catch and Receive does not run.
                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                    Receive(request, response);
            }
            catch (WebException e)
            {
                // RequestHeader is recorded here because Receive, which normally records it, did
                // not run.
                RequestHeader = request.Headers.ToString();
                log.AppendLine(e.Message);
                // Translate returns either the original exception or a reworded one, and it is
                // thrown either way.
                throw Translate(e);
            }
        }

        /// <summary>Sets a header, through the request's own property for those it keeps itself.</summary>
        private static void SetHeader(HttpWebRequest request, string name, string value)
        {
            // Names are matched without regard to case. These headers are set through the
            // request's properties rather than added to its header collection.
            switch (name.ToLowerInvariant())
            {
                case "accept":
                    request.Accept = value;
                    break;
                case "content-type":
                    request.ContentType = value;
                    break;
                case "user-agent":
                    request.UserAgent = value;
                    break;
                case "referer":
                    request.Referer = value;
                    break;
                case "host":
                    request.Host = value;
                    break;
                default:
                    request.Headers.Add(name, value);
                    break;
            }
        }

        private void Receive(HttpWebRequest request, HttpWebResponse response)
        {
            // Read after sending, so the headers include those the framework added itself.
            RequestHeader = request.Headers.ToString();
            ResponseHeader = response.Headers.ToString();
            // Only this response's cookies are listed, as "a=1; b=2".
            ResponseCookies = String.Join("; ", response.Cookies.Cast<System.Net.Cookie>().Select(k => k.Name + "=" + k.Value));
            log.AppendLine(String.Format("{0} {1}", (int)response.StatusCode, response.StatusDescription));

            byte[] data;
            using (Stream stream = response.GetResponseStream())
            using (MemoryStream memory = new MemoryStream())
            {
                // The whole body is buffered in memory. A HEAD response gives zero bytes.
                stream.CopyTo(memory);
                data = memory.ToArray();
            }
            log.AppendLine(String.Format("{0} bytes received", data.Length));

            // The output file receives the raw bytes and replaces any existing file.
            if (!String.IsNullOrEmpty(serverConstruct.OutputFile))
                File.WriteAllBytes(serverConstruct.OutputFile, data);
            if (serverConstruct.ReturnData || serverConstruct.ReturnDataset)
            {
                string type = response.ContentType ?? String.Empty;
                int i = type.IndexOf("charset=", StringComparison.OrdinalIgnoreCase);
                // The name is taken after the 8 characters of "charset=" and trimmed, so
                // "text/html; charset=\"iso-8859-1\"" decodes as iso-8859-1. With no charset,
                // UTF-8 is used, and an unknown name throws.
                ResultData = (i < 0 ? Encoding.UTF8 : Encoding.GetEncoding(type.Substring(i + 8).Trim(' ', '"', ';'))).GetString(data);
            }

            // The file gets every cookie known for the address when it may be overwritten, else
            // the received ones are added to it.
            if (UsesCookieFile)
            {
                // When overwriting, every cookie the container holds for the address is written,
                // not just this response's.
                IEnumerable<System.Net.Cookie> kept = (serverConstruct.OverwriteCookieFile ? cookies.GetCookies(request.RequestUri) : response.Cookies).Cast<System.Net.Cookie>();
                // Cookies sharing a name, for example from different paths, collapse into one
                // "name=value" line with the last value. This is the same form Init reads back.
                IEnumerable<string> lines = kept.GroupBy(k => k.Name).Select(g => g.Key + "=" + g.Last().Value);
                if (serverConstruct.OverwriteCookieFile)
                    File.WriteAllLines(serverConstruct.CookieFile, lines);
                else
                    File.AppendAllLines(serverConstruct.CookieFile, lines);
            }
        }

        /// <summary>Rewords a failure in the words that the runtimes read.</summary>
        private Exception Translate(WebException e)
        {
            SocketException socket = null;
            // Walks the inner exceptions to the first SocketException, whose code is used below.
            for (Exception inner = e.InnerException; inner != null && socket == null; inner = inner.InnerException)
                socket = inner as SocketException;
            // When a custom proxy is set, connection and name failures are put down to the proxy.
            bool proxied = serverConstruct.Proxy != null && serverConstruct.Proxy.Type == ProxyType.Custom;

            string text = null;
            // Checks run in this order: a timeout first; then proxy failures as -1; then failed
            // name lookups as 11004; then other connection failures with the socket's code, such
            // as 10061. Any other failure is returned unchanged.
            if (e.Status == WebExceptionStatus.Timeout)
                text = "Connection timeout";
            else if (e.Status == WebExceptionStatus.ProxyNameResolutionFailure
                || (proxied && (e.Status == WebExceptionStatus.ConnectFailure || e.Status == WebExceptionStatus.NameResolutionFailure)))
                text = "Connection error -1: " + e.Message;
            else if (e.Status == WebExceptionStatus.NameResolutionFailure)
                text = "Connection error 11004: " + e.Message;
            else if (e.Status == WebExceptionStatus.ConnectFailure && socket != null)
                text = String.Format("Connection error {0}: {1}", socket.ErrorCode, e.Message);
            // The reworded exception keeps the status and the response, with the original as its
            // inner exception.
            return text == null ? (Exception)e : new WebException(text, e, e.Status, e.Response);
        }

        private bool CheckCertificate(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors errors)
        {
            // When IgnoreServerCertificate is set, any certificate is accepted. CertError is set
            // only on a refusal and is not cleared afterwards.
            if (errors == SslPolicyErrors.None || serverConstruct.IgnoreServerCertificate)
                return true;
            CertError = String.Format("The server certificate is not trusted ({0}).", errors);
            return false;
        }

        private static IWebProxy CreateProxy(ProxyConstruct proxy)
        {
            // Null keeps the framework default proxy, and ProxyNoProxy returns null, which means
            // connecting directly.
            if (proxy == null)
                return WebRequest.DefaultWebProxy;
            switch (proxy.Type)
            {
                case ProxyType.ProxyNoProxy:
                    return null;
                case ProxyType.DefaultSystem:
                    return WebRequest.GetSystemWebProxy();
                case ProxyType.Custom:
                    WebProxy custom = new WebProxy(proxy.Server, proxy.Port);
                    // Credentials are attached only when a user name is given.
                    if (!String.IsNullOrEmpty(proxy.Username))
                        custom.Credentials = new NetworkCredential(proxy.Username, proxy.Password);
                    return custom;
                default:
                    return WebRequest.DefaultWebProxy;
            }
        }

        /// <summary>
        /// OAuth 2.0 sign-in with an authorization code: a stored token when persistence is on,
        /// else the browser opens the sign-in address, a loopback listener on the redirect address
        /// takes the code and the token address exchanges it; the answer is kept (and stored).
        /// </summary>
        private void SignIn(OAuthConstruct o)
        {
            string file = null;
            // The token file is named by the construct's Guid. When it exists, its content becomes
            // the answer as-is, without contacting the token address.
            if (o.IsPersist && !String.IsNullOrWhiteSpace(o.Guid))
            {
                file = Path.Combine(InfoManager.GetProductAppDataFolder(), "HTTPActionToken", o.Guid + ".txt");
                if (File.Exists(file))
                {
                    serverConstruct.OAuth2Response = File.ReadAllText(file);
                    return;
                }
            }

            // This random value goes out with the sign-in address and must return with the code
            // for the sign-in to be accepted.
            string state = Guid.NewGuid().ToString("N");
            string code;
            using (HttpListener listener = new HttpListener())
            {
                listener.Prefixes.Add(new Uri(o.RedirectUrl).GetLeftPart(UriPartial.Authority) + "/");
                listener.Start();
                // The wait starts before the browser opens, so an early redirect is not missed.
                IAsyncResult wait = listener.BeginGetContext(null, null);
                OpenBrowser(String.Format("{0}{1}response_type=code&client_id={2}&redirect_uri={3}&scope={4}&state={5}",
                    o.AuthorizationUrl, o.AuthorizationUrl.Contains("?") ? "&" : "?", Encode(o.ClientId), Encode(o.RedirectUrl), Encode(o.Scope), state));
                // After five minutes without a redirect, this fails with the same words Translate
                // uses for a timeout.
                if (!wait.AsyncWaitHandle.WaitOne(TimeSpan.FromMinutes(5)))
                    throw new WebException("Connection timeout");
                HttpListenerContext context = listener.EndGetContext(wait);
                code = context.Request.QueryString["code"];
                // Success requires both a code and the state value that was sent.
                bool signedIn = !String.IsNullOrEmpty(code) && context.Request.QueryString["state"] == state;
                byte[] page = Encoding.UTF8.GetBytes(signedIn ? "Signed in; this window can be closed." : "The sign-in failed.");
                // The browser tab gets a short page in either case, before any failure is thrown.
                context.Response.OutputStream.Write(page, 0, page.Length);
                context.Response.Close();
                // The error parameter, for example "access_denied", is appended to the message.
                if (!signedIn)
                    throw new WebException("The sign-in failed: " + context.Request.QueryString["error"]);
            }

            // ASCII is enough here because Encode escapes every value into ASCII.
            byte[] form = Encoding.ASCII.GetBytes(String.Format("grant_type=authorization_code&code={0}&redirect_uri={1}&client_id={2}&client_secret={3}",
                Encode(code), Encode(o.RedirectUrl), Encode(o.ClientId), Encode(o.ClientSecret)));
            // Create applies the same proxy, timeout and client certificate to the token request.
            HttpWebRequest request = Create("POST", o.TokenUrl);
            request.ContentType = "application/x-www-form-urlencoded";
            try
            {
                using (Stream stream = request.GetRequestStream())
                    stream.Write(form, 0, form.Length);
                using (WebResponse response = request.GetResponse())
                using (StreamReader reader = new StreamReader(response.GetResponseStream()))
                    serverConstruct.OAuth2Response = reader.ReadToEnd();
            }
            catch (WebException e)
            {
                throw Translate(e);
            }

            // A file path was set only when persistence is on, and its folder is created if
            // missing.
            if (file != null)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(file));
                File.WriteAllText(file, serverConstruct.OAuth2Response);
            }
        }

        /// <summary>Opens the address in the browser that BROWSER names, else through the shell.</summary>
        private static void OpenBrowser(string url)
        {
            string browser = Environment.GetEnvironmentVariable("BROWSER");
            // A browser named in BROWSER receives the address in quotes as a single argument.
            // Otherwise the shell opens it with the default handler.
            ProcessStartInfo start = String.IsNullOrEmpty(browser)
                ? new ProcessStartInfo(url) { UseShellExecute = true }
                : new ProcessStartInfo(browser, "\"" + url + "\"") { UseShellExecute = false };
            // Disposing only releases the process handle, and the browser keeps running.
            using (Process.Start(start))
            {
            }
        }

        private static string Encode(string value)
        {
            // Reserved characters are escaped as well, so "a b/c" becomes "a%20b%2Fc", and null
            // becomes empty.
            return Uri.EscapeDataString(value ?? String.Empty);
        }

        /// <summary>The access token of a token address's answer.</summary>
        private static string AccessToken(string answer)
        {
            Dictionary<string, object> values = new JavaScriptSerializer().Deserialize<Dictionary<string, object>>(answer);
            // An answer without access_token throws KeyNotFoundException.
            return Convert.ToString(values["access_token"]);
        }
    }
}
