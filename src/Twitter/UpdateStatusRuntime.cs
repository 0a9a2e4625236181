/*
 * Posts the bound message as a new status. It builds tokens, calls TwitterStatus.Update, and hands
 * the reply to CreateStatusDataset with the bound dataset name. Then GetException receives the
 * result with no extra details. Library errors become TwitterFailed, while the plugin's own
 * exceptions pass through unchanged. Progress moves 30, 60, 90.
 */
using BelveNex.Plugins.Network.Activities.Twitter;
using BelveNex.Plugins.Network.Actions;
using BelveNex.Plugins.Network.Binders.Twitter;
using BelveNex.Plugins.Network.Runtime;
using BelveNex.Plugins.Runtime;
using BelveNex.Resources.Plugins.Network;
using System;
using Twitterizer;

namespace BelveNex.Plugins.Network.Runtime.Activities.Twitter
{
    [ActivityRuntime(Executes = typeof(UpdateStatusActivity))]
    public class UpdateStatusRuntime : TwitterRuntime
    {
        // This method implements the guts of your activity exection
        protected override void ExecuteStep(ExecuteArgs args)
        {
            var binder = (UpdateStatusBinder)args.Binder;

            var message = binder.RMessage;
            var dataset = binder.Dataset;

            Log(R.ActivityRunningTwitterUpdateStatus, message);
            base.Progress = 30;
            try
            {            
                // Publish an tweet
                var tokens = CreateOAuthTokens(binder);
                // The message is posted exactly as bound, with no length or emptiness check here.
                TwitterResponse<TwitterStatus> response = TwitterStatus.Update(tokens, message);
                
                base.Progress = 60;
                
                // Unlike the get-status path, the dataset step runs before the result is checked,
                // so it receives failed replies too.
                CreateStatusDataset(dataset, response);              
                GetException(response.Result, new ErrorArgs());   
            }
            catch (BelveNexException)
            {
                throw;
            }
            catch (Exception ex)
            {
                // Any other exception is wrapped as TwitterFailed and carries its message.
                throw new ActivityException(TwitterErrors.TwitterFailed, string.Format(R.ErrorTwitterFailed_f, ex.Message));
            }
            base.Progress = 90;
        }
    }
}
