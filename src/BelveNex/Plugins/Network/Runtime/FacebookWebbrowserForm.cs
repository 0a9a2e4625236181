using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using BelveNex.Plugins.Network.Actions;
using BelveNex.Plugins.Network.Constructs;
using BelveNex.Resources.Plugins.Network;
using Facebook;

namespace BelveNex.Plugins.Network.Runtime
{
    /// <summary>
    /// The sign-in window for systems without the browser control: shows the sign-in address,
    /// takes the address the browser ended on and stores its token as the browser window does.
    /// </summary>
    public class FacebookWebbrowserForm : Form
    {
        private readonly FBRegisterConstruct construct;
        private readonly IContext context;
        private readonly TextBox callbackBox = new TextBox { Dock = DockStyle.Top };

        /// <summary>
        /// Facebook login window constructor
        /// </summary>
        /// <param name="reginfo">facebook construct for all related information construct</param>
        /// <param name="ActivityPane">current activity pane, for encryption with master key</param>
        public FacebookWebbrowserForm(FBRegisterConstruct reginfo, IContext ActivityPane)
        {
            construct = reginfo;
            context = ActivityPane;
            construct._fbClient = new FacebookClient();
            construct.Permissions = FacebookSystemProperties.permissions;
            construct.login_url = construct._fbClient.GetLoginUrl(new Dictionary<string, object>
            {
                { "client_id", construct.AppID }, { "redirect_uri", construct.redirect_uri },
                { "response_type", construct.response_type }, { "display", construct.display }, { "scope", construct.Permissions }
            });

            Text = "Facebook";
            Width = 640;
            Height = 200;
            Button ok = new Button { Text = "OK", Dock = DockStyle.Right };
            Button cancel = new Button { Text = "Cancel", Dock = DockStyle.Right, DialogResult = DialogResult.Cancel };
            ok.Click += OnOk;
            Panel buttons = new Panel { Dock = DockStyle.Bottom, Height = 30 };
            buttons.Controls.AddRange(new Control[] { ok, cancel });
            Controls.Add(callbackBox);
            Controls.Add(new Label { Text = R.FacebookFormCallback, Dock = DockStyle.Top });
            Controls.Add(new TextBox { Text = construct.login_url.AbsoluteUri, ReadOnly = true, Dock = DockStyle.Top });
            Controls.Add(new Label { Text = R.FacebookFormSignIn, Dock = DockStyle.Top });
            Controls.Add(buttons);
            AcceptButton = ok;
            CancelButton = cancel;
        }

        /// <summary>
        /// Parses the pasted address; a successful sign-in stores the token and closes the window,
        /// a refused one closes it without a token.
        /// </summary>
        private void OnOk(object sender, EventArgs e)
        {
            Uri url;
            FacebookOAuthResult oauthResult;
            if (!Uri.TryCreate(callbackBox.Text.Trim(), UriKind.Absolute, out url)
                || !construct._fbClient.TryParseOAuthCallbackUrl(url, out oauthResult))
            {
                MessageBox.Show(R.ErrorFacebookNotCallback);
                return;
            }
            construct.OAuthRslt = oauthResult;
            if (oauthResult.IsSuccess)
            {
                if (SaveToken() && !construct.bExtendToken)
                    MessageBox.Show(R.LogFacebookGetTokenSuccess);
                DialogResult = DialogResult.OK;
            }
            else
            {
                DialogResult = DialogResult.Cancel;
            }
        }

        /// <summary>
        /// Stores the token, encrypted, under the email that the token's account has (or the
        /// account's email, if the user says so).
        /// </summary>
        private bool SaveToken()
        {
            try
            {
                FacebookClient client = new FacebookClient(construct.OAuthRslt.AccessToken);
                if (construct.ProxyType == SlimProxyType.Custom)
                    FacebookSystemProperties.SetProxy(client, construct);
                string email = Convert.ToString(((JsonObject)client.Get("me"))["email"]).Trim();
                if (!construct.UserEmail.Trim().Equals(email))
                {
                    DialogResult answer = MessageBox.Show(string.Format(R.LogFacebookTokenWithDifferentEmail, email), "Facebook authentication", MessageBoxButtons.YesNoCancel);
                    if (answer == DialogResult.No)
                        email = construct.UserEmail.Trim();
                    else if (answer == DialogResult.Cancel)
                        return false;
                }

                string token_encrypt = context.Encrypt(construct.OAuthRslt.AccessToken);
                string email_id_appid = string.Format("{0},{1}", email, construct.AppID.Trim());
                if (FacebookSystemProperties.CheckRedundantAccount(email_id_appid))
                {
                    construct.ErrorReturn = FacebookSystemProperties.UpdateToken(email_id_appid, token_encrypt);
                }
                else
                {
                    Directory.CreateDirectory(FacebookSystemProperties.UserAcctDirectory());
                    File.AppendAllText(FacebookSystemProperties.UserAcctFilePath(), email_id_appid + "," + token_encrypt + Environment.NewLine);
                }
            }
            catch (Exception)
            {
                MessageBox.Show(R.ErrorFacebookSaveToken);
                return false;
            }
            return true;
        }
    }
}
