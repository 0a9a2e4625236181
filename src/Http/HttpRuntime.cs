using System;
using System.Windows.Automation;
using BelveNex.Resources.Plugins.Network;
using BelveNex.Plugins.Network.Actions;
using BelveNex.Plugins.Network.Constructs;
using System.Data.Common;
using System.Collections.Specialized;
using BelveNex.Plugins.Network.Data;
using BelveNex.Plugins.Network.Binders.Http;
using System.Security.Cryptography.X509Certificates;

using BelveNex.Plugins.Runtime;
using BelveNex.Utilities.v10;
using BelveNex.Plugins.Network.Http;

namespace BelveNex.Plugins.Network.Runtime.Activities.Http
{
    /// <summary>
    /// This is the base class of all HTTP Runtimes, it contains shared functions for child runtimes.
    /// </summary>
    public abstract class HttpRuntime : ActivityRuntime
    {
        /// <summary>
        /// This method is used to construct an object with the values inputted by the user via the activity.
        /// </summary>
        /// <param name="p">The binder holding the user input.</param>
        /// <returns>A <see cref="HttpConstruct"/> containing user input.</returns>
        protected HttpConstruct GetHttpConstruct(HttpControlBinder p)
        {
            HttpConstruct construct = new HttpConstruct();
            NameValueCollection _headers = new NameValueCollection();//Headers are in the from of a NAM-Value pair.
            NameValueCollection _cookies = new NameValueCollection();

            //add cookies to collection
            foreach (Cookie _cookie in p.CookiesCollection)
            {
                // Names and values are evaluated before being added; NameValueCollection keeps
                // repeated names as several values under one key.
                _cookies.Add(Evaluate(_cookie.Name), Evaluate(_cookie.Value));
            }
            //add headers to collection
            foreach (Header _header in p.HeadersCollection)
            {
                _headers.Add(Evaluate(_header.Name), Evaluate(_header.Value));
            }

            //Construct Proxy object to use proxy settings
            ProxyConstruct _proxyConstruct = new ProxyConstruct();
            _proxyConstruct.Type = p.ProxyType;

            //Copy information from proxy to parent object if using default proxy.
            if (_proxyConstruct.Type == ProxyType.DefaultWinHTTP)
            {
                // The default WinHTTP choice is replaced by the stored default proxy, and its type
                // is mapped back from the stored type name, with DefaultSystem as the fallback.
                _proxyConstruct.Server = DefaultSettings.Proxy.Hostname;
                _proxyConstruct.Port = DefaultSettings.Proxy.Port;
                _proxyConstruct.Username = DefaultSettings.Proxy.Username;
                _proxyConstruct.Password = DefaultSettings.Proxy.Password;
                _proxyConstruct.Type = DefaultSettings.Proxy.Type.ToString().StringToEnum(ProxyType.DefaultSystem);
            }
            else if (_proxyConstruct.Type != ProxyType.DefaultSystem)
            {
                // Explicit server fields are copied only for a custom proxy; DefaultSystem leaves
                // them unset.
                _proxyConstruct.Server = p.RProxyServer;
                _proxyConstruct.Port = p.RProxyPort;
                _proxyConstruct.Username = p.ProxyUsername;
                _proxyConstruct.Password = p.ProxyPassword;
            }

            //Copy all others information to our construct.
            construct.AuthenticationType = p.Authentication;

            // Credentials are copied only when some authentication is chosen.
            if (p.Authentication != AuthenticationType.None)
            {
                construct.Username = p.RUsername;
                construct.Password = p.Password;
            }

            construct.Version = p.Version;
            construct.SSLProtocolVersion = p.SSLVersion;
            construct.ContentType = p.ContentType;
            construct.Timeout = p.RTimeout;
            construct.UserAgent = p.UserAgent;
            construct.Cookie = p.Cookie;

            // A cookie file is read only when cookies are in use.
            if (p.Cookie != CookieFilter.None)
                construct.CookieFile = p.RCookieFile;

            construct.OverwriteCookieFile = p.OverwriteCookieFile;
            construct.IgnoreServerCertificate = p.IgnoreInvalidCertificate;
            construct.Certificate = p.Certificate;
            construct.Passphrase = p.CertificatePassPhrase;
            construct.Proxy = _proxyConstruct;
            construct.EncodeUrl = p.EncodeUrl;
            construct.Headers = _headers;
            construct.Cookies = _cookies;


            return construct;
        }
        /// <summary>
        /// Based on the exception that occurred, translates it so that it can be understood by the user.
        /// </summary>
        /// <param name="e">The exception that occurred.</param>
        /// <param name="args">Additional error information.</param>
        protected void GetException(Exception e, ErrorArgs args)
        {
            string errorString;
            if (!String.IsNullOrEmpty(e.Message))
                errorString = e.Message.ToLower();
            else
                errorString = String.Empty;


            // Messages are lowercased first, and the specific cases are tested in order before the
            // general ones.
            if (errorString.Contains("connection timeout"))
            {
                throw new ActivityException(HttpError.TIMEOUT_EXCEEDED, R.ErrorTimeout);
            }
            if (errorString.Contains("connection error -1"))
            {
                throw new ActivityException(HttpError.BAD_PROXY_SETTINGS, R.ErrorWrongProxySetting);
            }

            // "connection error 1" also matches any code beginning with 1, such as 11004, so it
            // must stay after the more specific checks above.
            if (errorString.Contains("connection error 11004") || errorString.Contains("connection error 1"))
            {
                throw new ActivityException(HttpError.COULD_NOT_CONNECT, R.ErrorCouldNotConnecttoRemoteServer);
            }
            // A certificate error takes priority over the raw exception message.
            if (!String.IsNullOrEmpty(args.CertError))
            {
                throw new ActivityException(HttpError.HTTP_ERROR, R.ErrorHttpFailed_f, args.CertError);
            }
            throw new ActivityException(HttpError.HTTP_ERROR, R.ErrorHttpFailed_f, e.Message);
        }
    }
}
