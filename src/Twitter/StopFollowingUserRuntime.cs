/*
 * Stops following the bound user. It builds tokens, calls TwitterFriendship.Delete with the user,
 * and sends the result, with that user, to GetException. Nothing is stored in a variable or a
 * dataset. Progress goes from 30 to 90 with no middle step, and library errors become
 * TwitterFailed.
 */
using BelveNex.Plugins.Network.Activities.Twitter;
using BelveNex.Plugins.Network.Actions;
using BelveNex.Plugins.Network.Binders.Twitter;
using BelveNex.Plugins.Runtime;
using BelveNex.Resources.Plugins.Network;
using System;
using Twitterizer;
using BelveNex.Plugins.Network.Runtime;
using BelveNex.Plugins;

namespace BelveNex.Plugins.Network.Runtime.Activities.Twitter
{
    [ActivityRuntime(Executes = typeof(StopFollowingUserActivity))]
    public class StopFollowingUserRuntime : TwitterRuntime
    {
        // This method implements the guts of your activity exection
        protected override void ExecuteStep(ExecuteArgs args)
        {
            var binder = (StopFollowingUserBinder)args.Binder;

            var user = binder.RUser;
            Log(R.ActivityRunningTwitterStopFollowingUser, user);
            base.Progress = 30;

            try
            {            
                //Stop following a user
                var tokens = CreateOAuthTokens(binder);
                // The returned user is not kept; only the request result matters here.
                TwitterResponse<TwitterUser> response = TwitterFriendship.Delete(tokens, user);
                
                var args_err = new ErrorArgs();
                args_err.User = user;                                
                // The user name goes along with the result, so the error for this result can name
                // who was meant.
                GetException(response.Result, args_err);
            }
            catch (BelveNexException)
            {
                throw;
            }
            catch (Exception ex)
            {
                // Unexpected library or network errors are reported as TwitterFailed with their
                // message.
                throw new ActivityException(TwitterErrors.TwitterFailed, string.Format(R.ErrorTwitterFailed_f, ex.Message));
            }
            base.Progress = 90;
        }
    }
}
