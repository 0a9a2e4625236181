using System;
using System.IO;
using System.Linq;
using System.Net;
using BelveNex.Plugins.Network.Actions;
using BelveNex.Plugins.Network.Constructs;
using BelveNex.Utilities.v11;
using Facebook;

namespace BelveNex.Plugins.Network
{
    /// <summary>
    /// The stored Facebook accounts and the settings every Facebook call shares. The account file
    /// holds one line per account: email,app id,token encrypted with the product's key.
    /// </summary>
    public static class FacebookSystemProperties
    {
        /// <summary>The permissions a sign-in asks for.</summary>
        public static string permissions = "email,publish_stream,user_photos,user_hometown,user_location,friends_hometown,friends_location,read_stream,read_insights,manage_pages,user_checkins,friends_checkins";

        /// <summary>The folder of the account file, under the product's app data folder.</summary>
        public static string UserAcctDirectory()
        {
            return Path.Combine(InfoManager.GetProductAppDataFolder(), "Facebook");
        }

        public static string UserAcctFilePath()
        {
            return Path.Combine(UserAcctDirectory(), "accounts.txt");
        }

        /// <summary>The decrypted token stored for the email and app id, or an empty string.</summary>
        public static string RetrieveToken(string email, string appId, IContext context)
        {
            if (!File.Exists(UserAcctFilePath()))
                return string.Empty;
            foreach (string line in File.ReadAllLines(UserAcctFilePath()))
            {
                string[] parts = line.Split(',');
                if (parts.Length == 3 && string.Equals(parts[0].Trim(), (email ?? string.Empty).Trim(), StringComparison.OrdinalIgnoreCase)
                    && parts[1].Trim() == (appId ?? string.Empty).Trim())
                {
                    return context.Decrypt(parts[2].Trim());
                }
            }
            return string.Empty;
        }

        /// <summary>Whether the file already holds the account "email,app id".</summary>
        public static bool CheckRedundantAccount(string email_id_appid)
        {
            return File.Exists(UserAcctFilePath())
                && File.ReadAllLines(UserAcctFilePath()).Any(l => l.StartsWith(email_id_appid + ",", StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>Replaces the stored token of the account "email,app id".</summary>
        public static FacebookErrors UpdateToken(string email_id_appid, string token_encrypt)
        {
            try
            {
                string[] lines = File.ReadAllLines(UserAcctFilePath())
                    .Select(l => l.StartsWith(email_id_appid + ",", StringComparison.OrdinalIgnoreCase) ? email_id_appid + "," + token_encrypt : l)
                    .ToArray();
                File.WriteAllLines(UserAcctFilePath(), lines);
                return FacebookErrors.NoError;
            }
            catch (IOException)
            {
                return FacebookErrors.FacebookFailed;
            }
        }

        /// <summary>Sends the client's calls through the account's proxy.</summary>
        public static void SetProxy(FacebookClient client, FBConstruct construct)
        {
            SetProxy(client, construct.ProxyServer, construct.ProxyPort, construct.bUseAuth, construct.ProxyUser, construct.ProxyPassword);
        }

        /// <summary>Sends the client's calls through the sign-in window's proxy.</summary>
        public static void SetProxy(FacebookClient client, FBRegisterConstruct construct)
        {
            SetProxy(client, construct.ProxyServer, construct.ProxyPort, construct.bUseAuth, construct.ProxyUser, construct.ProxyPassword);
        }

        private static void SetProxy(FacebookClient client, string server, string port, bool useAuth, string user, string password)
        {
            client.HttpWebRequestFactory = uri =>
            {
                HttpWebRequestWrapper wrapper = new HttpWebRequestWrapper((HttpWebRequest)WebRequest.Create(uri));
                WebProxy proxy = new WebProxy(server, Convert.ToInt32(port));
                if (useAuth)
                    proxy.Credentials = new NetworkCredential(user, password);
                wrapper.Proxy = proxy;
                return wrapper;
            };
        }
    }
}
