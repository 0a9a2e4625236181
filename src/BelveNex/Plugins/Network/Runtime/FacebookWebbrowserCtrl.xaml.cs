using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using System.Net;
using Facebook;
using BelveNex.Plugins.Network.Constructs;
using BelveNex.Resources.Plugins.Network;
using BelveNex.Plugins.Network.Actions;
using System.Dynamic;
using System.IO;
using System.Windows.Automation;
using BelveNex.Plugins.Network;
using System.Text;
using BelveNex.Plugins;
using System.Runtime.InteropServices;

namespace BelveNex.Plugins.Network.Runtime
{
    /// <summary>
    /// Interaction logic for FacebookWebbrowserCtrl.xaml
    /// </summary>
    public partial class FacebookWebbrowserCtrl : Window
    {
        private FBRegisterConstruct construct;
        dynamic parameters;
        IContext context;
        private bool bAutomationComplete = false;
        private bool bCredentialsTyped = false;

        /// <summary>
        /// Facebook login webbrowser constructor
        /// </summary>
        /// <param name="ActivityPane">current activity pane, for encryption with master key</param>
        /// <param name="reginfo">facebook construct for all related information construct</param>
        public FacebookWebbrowserCtrl(FBRegisterConstruct reginfo, IContext ActivityPane)
        {
            // constructor assignment
            construct = reginfo;
            InitializeComponent();
            
            // instantiate objects
            Instantiate_objects();

            // fb login url setup
            SetAppID(construct, parameters);
            // The Set* calls only add members to the expando, so their order doesn't matter. All
            // of them must run before GenerateLoginUrl, because GetLoginUrl reads the members
            // present at that moment.
            SetRedirect_uri(construct, parameters);
            SetResponseType(construct, parameters);
            SetDisplay(construct, parameters);
            SetPermissions(construct, parameters);

            // generate login url
            construct.login_url = GenerateLoginUrl(parameters);
            // The context is stored after the URL is built. Nothing before this line may use it,
            // and SaveToken later needs it to encrypt the token.
            context = ActivityPane;
        }

        /// <summary>
        /// Instantiate objects
        /// </summary>
        private void Instantiate_objects()
        {
            try
            {
                construct._fbClient = new FacebookClient();
                parameters = new ExpandoObject();
            }
            catch (Exception e)
            {
                MessageBox.Show(e.InnerException.ToString());
            }
        }

        /// <summary>
        /// Set up proxy settings for the browser to use
        /// No need for authentication, as browser will pop-up the authentication window within itself
        /// </summary>
        /// <param name="construct">proxy server properties</param>
        /// <param name="parameters">generated login url</param>
        private void SetProxy(FBRegisterConstruct construct, dynamic parameters)
        {
            // The factory only applies to calls made through construct._fbClient. The proxy port
            // is parsed on each request, so a non-numeric ProxyPort throws only when a request is
            // made.
            if (construct.ProxyType == SlimProxyType.Custom)
                construct._fbClient.HttpWebRequestFactory = (uri) =>
                {
                    HttpWebRequestWrapper wrapper = new HttpWebRequestWrapper((HttpWebRequest)WebRequest.Create(uri));
                    wrapper.Proxy = new WebProxy(construct.ProxyServer, Convert.ToInt32(construct.ProxyPort));
                    if (construct.bUseAuth)
                    {
                        wrapper.Credentials = new NetworkCredential(construct.ProxyUser, construct.ProxyPassword);
                    }

                    return wrapper;
                };
        }

        /// <summary>
        /// Dynamic function call. Set fb app permissions
        /// </summary>
        /// <param name="construct">permissions details</param>
        /// <param name="parameters">generated url</param>
        private void SetPermissions(FBRegisterConstruct construct, dynamic parameters)
        {
            // Overwrites any permissions already on the construct with the shared
            // FacebookSystemProperties value, so the requested scope is always that value.
            construct.Permissions = FacebookSystemProperties.permissions;
            parameters.scope = construct.Permissions;
        }

        /// <summary>
        /// Dynamic function call. Set fb app id
        /// </summary>
        /// <param name="construct">facebook app id</param>
        /// <param name="parameters">generated url</param>
        private void SetAppID(FBRegisterConstruct construct, dynamic parameters)
        {
            parameters.client_id = construct.AppID;
        }

        /// <summary>
        /// Dynamic function call. Set fb app secret id
        /// </summary>
        /// <param name="construct">facebook app secret</param>
        /// <param name="parameters">generated url</param>
        private void SetAppSecret(FBRegisterConstruct construct, dynamic parameters)
        {
        }

        /// <summary>
        /// Dynamic function call. Set fb app redirect uri
        /// </summary>
        /// <param name="construct">facebook app redirect uri</param>
        /// <param name="parameters">generated url</param>
        private void SetRedirect_uri(FBRegisterConstruct construct, dynamic parameters)
        {
            parameters.redirect_uri = construct.redirect_uri;
        }

        /// <summary>
        /// Dynamic function call. Set fb app response type
        /// </summary>
        /// <param name="construct">facebook app response type</param>
        /// <param name="parameters">generated url</param>
        private void SetResponseType(FBRegisterConstruct construct, dynamic parameters)
        {
            parameters.response_type = construct.response_type;
        }

        /// <summary>
        /// Dynamic function call. Set fb app dispaly
        /// </summary>
        /// <param name="construct">facebook app dispaly</param>
        /// <param name="parameters">generated url</param>
        private void SetDisplay(FBRegisterConstruct construct, dynamic parameters)
        {
            parameters.display = construct.display;
        }

        /// <summary>
        /// Dynamic function call. Generate fb login url
        /// </summary>
        /// <param name="parameters">properties for loginurl generation</param>
        /// <returns>fb oauth login url until the type of response</returns>
        private Uri GenerateLoginUrl(dynamic parameters)
        {
            return construct._fbClient.GetLoginUrl(parameters);
        }

        /// <summary>
        /// Automation module to login to appropriate fb acct.
        /// </summary>
        /// <param name="sender">browser object</param>
        /// <param name="e">url navigating object</param>
        private void fb_webbrowser__Navigated(object sender, System.Windows.Navigation.NavigationEventArgs e)
        {
            // silent javascript popups
            SetSilent(fb_webbrowser, true);
            // Every navigation is tested as a possible OAuth callback. Pages that aren't callbacks
            // reset OAuthRslt to null, so LoadCompleted only sees a result for the callback page
            // itself.
            FacebookOAuthResult oauthResult;
            if (construct._fbClient.TryParseOAuthCallbackUrl(e.Uri, out oauthResult))
            {
                construct.OAuthRslt = oauthResult;
                if (oauthResult.IsSuccess)
                {
                    // The window closes after a successful callback even when SaveToken returns
                    // false, whether the user cancelled or the save failed. The success message is
                    // shown only for a non-extend login.
                    if (SaveToken(construct))
                    {
                        if(!construct.bExtendToken)
                            MessageBox.Show(R.LogFacebookGetTokenSuccess);
                    }
                    Close();
                }
                else
                {
                    // Setting DialogResult closes the window, so a failed OAuth result ends the
                    // dialog with false. This is only valid when the window was opened with
                    // ShowDialog.
                    DialogResult = false;
                }
            }
            else
            {
                construct.OAuthRslt = null;
            }
        }

        /// <summary>
        /// Window loaded event
        /// </summary>
        /// <param name="sender">fb login webbrowser window</param>
        /// <param name="e">event for window loaded</param>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Navigation starts only once the window is loaded, so the browser control exists and
            // Navigated and LoadCompleted can fire.
            fb_webbrowser.Navigate(construct.login_url.AbsoluteUri);
        }

        /// <summary>
        /// Save token into adjacent file masterkey
        /// </summary>
        /// <param name="construct">facebook token and id of the user</param>
        private bool SaveToken(FBRegisterConstruct construct)
        {
            try
            {
                // initialize facebook client and fetch email from result
                FacebookClient client = new FacebookClient(construct.OAuthRslt.AccessToken);

                if (construct.ProxyType == SlimProxyType.Custom)
                {
                    FacebookSystemProperties.SetProxy(client, construct);
                }

                // The "me" request runs with the new token, so the account it returns is the one
                // that actually signed in, which may not be the stored one.
                dynamic fb_result = client.Get("me");

                // test if their email responds with facebook, or another
                if (!construct.UserEmail.Trim().Equals(fb_result.email.Trim()))
                {
                    // they're different, do you want to replace or move on
                    StringBuilder sb = new StringBuilder();
                    sb.AppendFormat(R.LogFacebookTokenWithDifferentEmail, fb_result.email.Trim());
                    MessageBoxResult msgresult =  MessageBox.Show(sb.ToString(), "Facebook authentication", MessageBoxButton.YesNoCancel);

                    if (msgresult == MessageBoxResult.No)
                    {
                        fb_result.email = construct.UserEmail;
                    }
                    else if (msgresult == MessageBoxResult.Cancel)
                    {
                        return false;
                    }
                }

                // save encrypted user token into a file
                string token_encrypt = context.Encrypt(construct.OAuthRslt.AccessToken);

                if (System.IO.File.Exists(FacebookSystemProperties.UserAcctFilePath()))
                {
                    string email_id_appid = string.Format("{0},{1}", fb_result.email.Trim(), construct.AppID.Trim());
                    if (FacebookSystemProperties.CheckRedundantAccount(email_id_appid))
                    {
                        construct.ErrorReturn = FacebookSystemProperties.UpdateToken(email_id_appid, token_encrypt);
                    }
                    else
                    {
                        using (StreamWriter sw = File.AppendText(FacebookSystemProperties.UserAcctFilePath()))
                        {
                            // The fourth argument has no placeholder in the format and is ignored.
                            // WriteLine already ends the line.
                            sw.WriteLine("{0},{1},{2}", fb_result.email, construct.AppID, token_encrypt, System.Environment.NewLine);
                            sw.Flush();
                            sw.Close();
                        }
                    }
                }
                else
                {
                    // Only the first write creates the directory and the file. Later accounts take
                    // the append branch above.
                    string lines = string.Format("{0},{1},{2}", fb_result.email, construct.AppID, token_encrypt, System.Environment.NewLine);
                    Directory.CreateDirectory(FacebookSystemProperties.UserAcctDirectory());
                    using (StreamWriter sw = new StreamWriter(FacebookSystemProperties.UserAcctFilePath()))
                    {
                        sw.WriteLine(lines);
                        sw.Flush();
                        sw.Close();
                    }
                }
            }
            catch (Exception)
            {
                MessageBox.Show(R.ErrorFacebookSaveToken);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Automation module for when page is loaded
        /// </summary>
        /// <param name="sender">calling object</param>
        /// <param name="e">calling event properties</param>
        private void fb_webbrowser_LoadCompleted(object sender, NavigationEventArgs e)
        {
            try
            {
                // LoadCompleted fires on every page. Once a successful result is seen, the flag
                // stops any further form filling.
                if (bAutomationComplete)
                    return;

                // Form filling runs only when a token is being extended. An ordinary sign-in
                // leaves the page to the user.
                if (construct.bExtendToken == false)
                {
                    return;
                }

                // The stored credentials go only to a page of the sign-in address's own host.
                if (e.Uri == null || !string.Equals(e.Uri.Host, construct.login_url.Host, StringComparison.OrdinalIgnoreCase))
                    return;

                AutomationElement ParentElement = AutomationElement.FromHandle(fb_webbrowser.Handle);

                AutomationElementCollection eleAllTextboxes = FindByMultipleConditions(ParentElement, ControlType.Edit);

                string uid = construct.UserEmail;
                string pwd = construct.UserPassword;

                // The credentials are typed and submitted once: a login page that comes back
                // after that (a refused password) is left to the user.
                if (bCredentialsTyped && eleAllTextboxes.Count != 0)
                    return;

                // hotmail login are a bit inconsistent, thus assuming that these are the textboxes...
                if (eleAllTextboxes.Count == 1)
                {
                    ValuePattern pattern = eleAllTextboxes[0].GetCurrentPattern(ValuePattern.Pattern) as ValuePattern;
                    pattern.SetValue(pwd);
                    bCredentialsTyped = true;
                }
                else if (eleAllTextboxes.Count == 2)
                {
                    ValuePattern pattern = eleAllTextboxes[0].GetCurrentPattern(ValuePattern.Pattern) as ValuePattern;
                    pattern.SetValue(uid);

                    ValuePattern pattern1 = eleAllTextboxes[1].GetCurrentPattern(ValuePattern.Pattern) as ValuePattern;
                    pattern1.SetValue(pwd);
                    bCredentialsTyped = true;
                }

                // assume last button as the 'accept' button for license's sake
                AutomationElementCollection eleAllButtons = FindByMultipleConditions(ParentElement, ControlType.Button);

                if (eleAllButtons.Count >= 1)
                {
                    // With filled fields the first enabled button submits the form. With no fields
                    // the last button is pressed, for consent pages.
                    if (eleAllTextboxes.Count != 0)
                    {
                        InvokePattern pattern = (InvokePattern)eleAllButtons[0].GetCurrentPattern(InvokePattern.Pattern);
                        pattern.Invoke();
                    }
                    else
                    {
                        InvokePattern pattern = (InvokePattern)eleAllButtons[eleAllButtons.Count - 1].GetCurrentPattern(InvokePattern.Pattern);
                        pattern.Invoke();
                    }
                }

                // if there no result, task end..
                if (construct.OAuthRslt != null)
                {
                    if (construct.OAuthRslt.IsSuccess == true)
                        bAutomationComplete = true;
                }
            }
            // Documents are not conventional enough for this approach...
            catch (Exception )
            {
            }
        }

        /// <summary>
        /// Automation module to find specific controls within current element specified
        /// </summary>
        /// <param name="elementWindowElement">current browser elements</param>
        /// <param name="cType">type of elements for finds</param>
        /// <returns>list of automation elements found</returns>
        private AutomationElementCollection FindByMultipleConditions(AutomationElement elementWindowElement, ControlType cType)
        {
            if (elementWindowElement == null)
            {
                // Guards the FindAll call below. Only enabled elements of the given type anywhere
                // under the browser are matched.
                throw new ArgumentException();
            }

            // Check conditions for every element
            System.Windows.Automation.Condition conditions = new AndCondition(
                new PropertyCondition(AutomationElement.IsEnabledProperty, true),
                new PropertyCondition(AutomationElement.ControlTypeProperty, cType)
            );

            // Find all children that match the specified conditions
            AutomationElementCollection elementCollection = elementWindowElement.FindAll(TreeScope.Descendants, conditions);

            return elementCollection;
        }

        #region SilentPopupModule
        /// <summary>
        /// Window closing, silent property temporary
        /// </summary>
        /// <param name="sender">webbrowser object</param>
        /// <param name="e">event of the window closing</param>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Silent mode is turned off again before the window closes.
            SetSilent(fb_webbrowser, false);
            // Clears the sign-in cookies so the next window doesn't reuse this session and skip
            // the login form.
            _DeleteUserLoginCookie();
        }

        private void _DeleteUserLoginCookie()
        { _DeleteEveryCookie(construct.login_url); }

        private static void _DeleteEveryCookie(Uri url)
        {
            string cookieString = String.Empty;

            try
            {
                cookieString = Application.GetCookie(url);
            }
            catch (System.ComponentModel.Win32Exception)
            {
                // We don't care
            }

            if (!String.IsNullOrEmpty(cookieString))
            {
                string[] parts = cookieString.Split(';');

                foreach (string part in parts)
                {
                    // Only parts with a non-empty name before '=' are deleted. Empty parts and
                    // bare values are skipped.
                    if (part.IndexOf('=') > 0)
                    {
                        _DeleteSingleCookie(part.Substring(0, part.IndexOf('=')).Trim(), url);
                    }
                }
            }
        }

        private static void _DeleteSingleCookie(string name, Uri url)
        {
            try
            {
                // To delete a cookie in MS .NET you actually set the cookie's expiration
                // date to a date in the past. You can set just the cookie name for this which
                // will seem to work but then you have a blank TITLE in the Windows XP's 
                // cookie manager. Specifying really nothing except for the name and the and expired date
                // seems to make it work (which is in fact the same way that Windows JScript works.

                DateTime dt = DateTime.UtcNow - TimeSpan.FromDays(1);

                // Each cookie is deleted on the .facebook.com domain with path /, so it covers
                // cookies set for subdomains on that path.
                string expireString = String.Format("{0}=; expires={1}; path=/; domain=.facebook.com",
                    name, dt.ToString("R"));
                Application.SetCookie(url, expireString);
            }
            catch (Exception)
            {
                // We don't care
            }
        }

        public static void SetSilent(WebBrowser browser, bool silent)
        {
            if (browser == null)
                throw new ArgumentNullException("browser");

            // get an IWebBrowser2 from the document
            IOleServiceProvider sp = browser.Document as IOleServiceProvider;
            if (sp != null)
            {
                Guid IID_IWebBrowserApp = new Guid("0002DF05-0000-0000-C000-000000000046");
                Guid IID_IWebBrowser2 = new Guid("D30C1661-CDAF-11d0-8A3E-00C04FC9E26E");

                object webBrowser;
                sp.QueryService(ref IID_IWebBrowserApp, ref IID_IWebBrowser2, out webBrowser);
                if (webBrowser != null)
                {
                    // Silent is set through IDispatch late binding, so no interop assembly for
                    // IWebBrowser2 is needed.
                    webBrowser.GetType().InvokeMember("Silent", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.PutDispProperty, null, webBrowser, new object[] { silent });
                }
            }
        }

        /// <summary>
        /// A minimal COM import of the service provider interface. Only QueryService is declared,
        /// and PreserveSig returns the HRESULT instead of throwing.
        /// </summary>
        [ComImport]
        [Guid("6D5140C1-7436-11CE-8034-00AA006009FA")]
        [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        interface IOleServiceProvider
        {
            [PreserveSig]
            int QueryService([In] ref Guid guidService, [In] ref Guid riid, [MarshalAs(UnmanagedType.IDispatch)] out object ppvObject);
        }
        #endregion
    }
}
