/*
 * Sends a direct message to the bound user and records the reply. After building tokens, it sends
 * the message and hands the reply to CreateDirectMessageDataset with the bound dataset name. It
 * then passes the result, with the user, to GetException. Library errors become TwitterFailed,
 * while the plugin's own exceptions pass through. Progress moves 30, 60, 90.
 */
using BelveNex.Plugins.Network.Activities.Twitter;
using BelveNex.Plugins.Network.Binders.Twitter;
using BelveNex.Plugins.Runtime;
using BelveNex.Resources.Plugins.Network;
using System;
using Twitterizer;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;
using BelveNex.Plugins.Network.Actions;
using BelveNex.Plugins.Network.Runtime;
using BelveNex.Plugins;

namespace BelveNex.Plugins.Network.Runtime.Activities.Twitter
{
    [ActivityRuntime(Executes = typeof(SendDirectMessageActivity))]
    public class SendDirectMessageRuntime : TwitterRuntime
    {
        // This method implements the guts of your activity exection
        protected override void ExecuteStep(ExecuteArgs args)
        {
            var binder = (SendDirectMessageBinder)args.Binder;

            var user = binder.RUser;
            var message = binder.RMessage;
            var dataset = binder.Dataset;

            Log(R.ActivityRunningTwitterSendDirectMessage, message, user);
            base.Progress = 30;
            try
            {            
                var tokens = CreateOAuthTokens(binder);
                // The user and message are sent exactly as bound; nothing is evaluated or checked
                // for empty text first.
                TwitterResponse<TwitterDirectMessage> response = TwitterDirectMessage.Send(tokens, user, message);
                
                base.Progress = 60;
                
                // This runs before the result is checked, so CreateDirectMessageDataset also
                // receives failed replies.
                CreateDirectMessageDataset(dataset, response);
                
                var args_err = new ErrorArgs();
                // The recipient is passed along so the error for this result can name it.
                args_err.User = user;                
                GetException(response.Result, args_err);   
            }
            catch (BelveNexException)
            {
                throw;
            }
            catch (Exception ex)
            {
                // Any other failure is reported as TwitterFailed with the original message.
                throw new ActivityException(TwitterErrors.TwitterFailed, string.Format(R.ErrorTwitterFailed_f, ex.Message));
            }
            base.Progress = 90;
        }
    }
}
