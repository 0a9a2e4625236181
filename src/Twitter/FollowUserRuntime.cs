/*
 * Follows the user named in the binder's RUser through the friendship create call, using OAuth
 * tokens built from the binder. The request result then goes to GetException, which raises
 * AccessDenied on Unauthorized or FailedToFindUser on FileNotFound. Any other exception that is
 * not a BelveNexException is wrapped as UnkownError.
 */
using System;
using System.Windows.Forms;
using BelveNex.Plugins.Network.Actions;
using BelveNex.Plugins.Network.Activities.Twitter;
using BelveNex.Plugins.Network.Binders.Twitter;
using BelveNex.Plugins.Runtime;
using BelveNex.Resources.Plugins.Network;

namespace BelveNex.Plugins.Network.Runtime.Activities.Twitter
{
    [ActivityRuntime(Executes = typeof(FollowUserActivity))]
    public class FollowUserRuntime : TwitterRuntime
    {
        protected override void ExecuteStep(ExecuteArgs args)
        {
            var binder = args.Binder as FollowUserBinder;

            var user = binder.RUser;
            Log(R.ActivityRunningTwitterFollowUser, user);
            Progress = 30;

            try
            {
                var tokens = CreateOAuthTokens(binder);

                // The response object itself is not examined; only its Result is used below.
                var response = Twitterizer.TwitterFriendship.Create(tokens, user);

                Progress = 60;

                //check to see if the user was not authorized
                var arg = new ErrorArgs {User = user};
                // User is set so a FileNotFound result can name the missing user in the error.
                GetException(response.Result, arg);                
            }
            catch (BelveNexException){throw;}
            catch(Exception ex)
            {
                throw new ActivityException(TwitterErrors.UnkownError, string.Format(R.ErrorTwitterFailed_f, ex.Message));
            }
            Progress = 90;
        }
    }
}
