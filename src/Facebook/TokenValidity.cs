/*
 * Makes sure an FBConstruct has a working access token before a Facebook call. DealWithAccessToken
 * looks up a stored token for the user email and AppID and falls back to GetNewToken when none is
 * stored. TestTokenRenew then checks the token with a "me" graph request. When that request shows
 * the token no longer works and bAutoExtendToken is set, AutoExtendToken opens the login dialog
 * again. Both dialog methods fill an FBRegisterConstruct from args and use a browser-control
 * dialog on OS major version 6 or later, or a textbox form otherwise. The dialog reports back
 * through fields of that object.
 */
using System;
using BelveNex.Plugins;
using BelveNex.Plugins.Runtime;
using BelveNex.Plugins.Network.Actions;
using BelveNex.Plugins.Network.Constructs;
using BelveNex.Plugins.Network.Core;
using Facebook;

namespace BelveNex.Plugins.Network.Runtime.Activities.Facebook
{
    public class TokenValidity
    {
        /// <summary>
        /// To determine whether the token expire or not and auto retrieve a new token
        /// </summary>
        /// <param name="args"></param>
        /// <param name="context"></param>
        public FacebookErrors DealWithAccessToken(FBConstruct args, IContext context)
        {
            #region Mining an existing Access Token
            // An empty AppID is replaced with a fixed value and written back onto args, so the
            // token lookup and any later dialog use the same AppID.
            if (string.IsNullOrEmpty(args.AppID))
            {
                args.AppID = "YOUR_FACEBOOK_APP_ID";
            }
            string strToken = FacebookSystemProperties.RetrieveToken(args.UserEmail, args.AppID, context);

            #endregion

            #region Mining a new Access Token
            // Whitespace-only counts as no token, so a blank stored token also opens the login
            // dialog; if the dialog yields nothing, the result is AccessTokenFailed and no probe
            // is made.
            if (string.IsNullOrWhiteSpace(strToken))
            {
                strToken = GetNewToken(args, context);
                if (string.IsNullOrWhiteSpace(strToken))
                {
                    return FacebookErrors.AccessTokenFailed;
                }
            }
            #endregion

            #region Test the Token Validity
            // A freshly obtained token is probed as well, so a new token that fails can still lead
            // to AutoExtendToken.
            return TestTokenRenew(args, strToken, context);
            #endregion
        }

        /// <summary>
        /// A token the graph refuses is an expired token (extended when asked); any other failure,
        /// such as a bad proxy or the network, is a failed request.
        /// </summary>
        private FacebookErrors TestTokenRenew(FBConstruct args, string token, IContext context)
        {
            //We used the try catch section to test when we used the older access token, it will cause exception.

            try
            {
                var fbClient = new FacebookClient(token);
                if (args.ProxyType == SlimProxyType.Custom)
                {
                    // The proxy is applied only for the Custom proxy type; other types leave the
                    // client on its default connection.
                    FacebookSystemProperties.SetProxy(fbClient, args);
                }
                // A "me" request that returns but has empty id, email and name is treated the same
                // as an OAuth refusal.
                dynamic myInfo = fbClient.Get("me");
                //if the result is empty, the token is no longer valid
                if (string.IsNullOrEmpty(myInfo.id) && string.IsNullOrEmpty(myInfo.email) && string.IsNullOrEmpty(myInfo.name))
                {
                    //if the client needs to auto extend the token, here we need to auto retrieve a new token
                    if (args.bAutoExtendToken)
                    {
                        return AutoExtendToken(args, context);
                    }

                    return FacebookErrors.OAuthExceptionExpiredError;
                }

                return FacebookErrors.NoError;

            }
            catch (FacebookOAuthException)
            {
                if (args.bAutoExtendToken)
                {
                    return AutoExtendToken(args, context);
                }
                return FacebookErrors.OAuthExceptionExpiredError;
            }
            catch
            {
                // Besides network and proxy failures, this also catches an ActivityException
                // thrown by AutoExtendToken from the empty-result branch, turning it into
                // FacebookFailed. One thrown from the OAuth catch block above propagates instead.
                return FacebookErrors.FacebookFailed;
            }


        }
        /// <summary>
        /// The result is whatever ErrorReturn the dialog leaves on appReg. If ErrorReturn is
        /// already set while the form is being built, the method throws before any dialog is shown.
        /// </summary>
        private FacebookErrors AutoExtendToken(FBConstruct args, IContext context)
        {
            // Credentials and proxy settings are copied into a fresh registration object; the
            // dialog reads them and writes its outcome back into the same object.
            FBRegisterConstruct appReg = new FBRegisterConstruct();
            appReg.AppID = args.AppID;
            appReg.AppSecret = args.AppSecret;
            appReg.redirect_uri = "https://www.facebook.com/connect/login_success.html";//ssl
            appReg.response_type = "token";
            appReg.display = "popup";
            appReg.UserEmail = args.UserEmail;
            appReg.UserPassword = args.UserPassword;
            appReg.bExtendToken = args.bAutoExtendToken;
            appReg.ProxyType = args.ProxyType;
            appReg.ProxyServer = args.ProxyServer;
            appReg.ProxyPort = args.ProxyPort;
            appReg.bUseAuth = args.bUseAuth;
            appReg.ProxyUser = args.ProxyUser;
            appReg.ProxyPassword = args.ProxyPassword;

            #region window with IE control
            if (Environment.OSVersion.Version.Major >= 6)
            {
                var form = new FacebookWebbrowserCtrl(appReg, context);
                if (appReg.ErrorReturn != FacebookErrors.NoError)
                {
                    throw new ActivityException(FacebookErrors.FacebookFailed, BelveNex.Resources.Plugins.Network.R.ErrorFacebookFailed);
                }
                form.ShowDialog();
            }
            #endregion

            #region window with texbox
            else
            {
                using (var form = new FacebookWebbrowserForm(appReg, context))
                {
                    if (appReg.ErrorReturn != FacebookErrors.NoError)
                    {
                        throw new ActivityException(FacebookErrors.FacebookFailed, BelveNex.Resources.Plugins.Network.R.ErrorFacebookFailed);
                    }
                    form.ShowDialog();
                }
            }
            #endregion
            return appReg.ErrorReturn;
        }

        /// <summary>
        /// Returns an empty string when the dialog leaves OAuthRslt null or its AccessToken blank,
        /// which DealWithAccessToken maps to AccessTokenFailed. Unlike AutoExtendToken, this method
        /// does not read ErrorReturn.
        /// </summary>
        private string GetNewToken(FBConstruct args, IContext context)
        {
            var strToken = string.Empty;
            var appReg = new FBRegisterConstruct();
            appReg.AppID = args.AppID;
            appReg.AppSecret = args.AppSecret;
            appReg.redirect_uri = "https://www.facebook.com/connect/login_success.html";//ssl
            appReg.response_type = "token";
            appReg.display = "popup";
            appReg.UserEmail = args.UserEmail;
            appReg.UserPassword = args.UserPassword;
            appReg.bExtendToken = args.bAutoExtendToken;
            appReg.ProxyType = args.ProxyType;
            appReg.ProxyServer = args.ProxyServer;
            appReg.ProxyPort = args.ProxyPort;
            appReg.bUseAuth = args.bUseAuth;
            appReg.ProxyUser = args.ProxyUser;
            appReg.ProxyPassword = args.ProxyPassword;

            #region Window with IE control
            if (Environment.OSVersion.Version.Major >= 6)
            {
                var form = new FacebookWebbrowserCtrl(appReg, context);
                form.ShowDialog();
            }
            #endregion

            #region Window with texbox
            else
            {
                using (var form = new FacebookWebbrowserForm(appReg, context))
                {
                    form.ShowDialog();
                }
            }
            #endregion

            if (appReg.OAuthRslt != null)
            {
                if (!string.IsNullOrWhiteSpace(appReg.OAuthRslt.AccessToken))
                {
                    strToken = appReg.OAuthRslt.AccessToken;
                }
            }
            return strToken;
        }

    }


}
