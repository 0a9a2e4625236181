/*
 * Reads the IDs of the accounts that the chosen user follows, using the binder's user_id,
 * screen_name and cursor parameters. It then looks up their full records in batches through
 * LookupUsers and writes them to the binder's dataset. An empty successful result gives an ID-only
 * dataset and an empty-result log entry. A failed result writes nothing, and GetException raises
 * AccessDenied when the result is Unauthorized.
 */
using System;
using System.Linq;
using BelveNex.Plugins.Network.Activities.Twitter;
using BelveNex.Plugins.Network.Actions;
using BelveNex.Plugins.Network.Binders.Twitter;
using BelveNex.Plugins.Runtime;
using BelveNex.Resources.Plugins.Network;
using Twitterizer;

namespace BelveNex.Plugins.Network.Runtime.Activities.Twitter
{
    [ActivityRuntime(Executes = typeof(GetFriendsActivity))]
    public class GetFriendsRuntime : TwitterRuntime 
    {
        protected override void ExecuteStep(ExecuteArgs args) 
        {
            var binder = args.Binder as GetFriendsBinder;
            var userDataset = binder.RDataset;

            Progress = 30;

            Log(R.ActivityRunningTwitterGetFriends, userDataset);

            // When a parameter is not supplied, these defaults are sent: user ID 0, an empty
            // screen name and cursor -1.
            ulong userId = 0;
            var screenName = string.Empty;
            long cursor = -1;

            try
            {
                // Names are lowered before matching, so case does not matter. The last duplicate
                // wins, and unrecognised names are ignored. A bad number throws, and the general
                // catch wraps it.
                foreach (var param in binder.NameValueCollection)
                {
                    var name = Evaluate(param.Name);
                    var value = Evaluate(param.Value);
                    if (name.ToLower().Equals("user_id"))
                        userId = Convert.ToUInt64(value);
                    else if (name.ToLower().Equals("screen_name"))
                        screenName = value;
                    else if (name.ToLower().Equals("cursor"))
                        cursor = Convert.ToInt64(value);
                }

                var tokens = CreateOAuthTokens(binder);

                var friendResponse = Twitterizer.TwitterFriendship.FriendsIds(tokens, new UsersIdsOptions { UserId = userId, ScreenName = screenName, Cursor = cursor });
                // LookupUsers returns the first failed batch's response if any batch fails, so one
                // failure drops every user.
                var response = LookupUsers(tokens, friendResponse);

                Progress = 60;

                // Only a Success result writes a dataset. Other results fall through to the error
                // check with no dataset created.
                if (response != null && response.Result == RequestResult.Success && response.ResponseObject.Count > 0)
                {
                    CreateUserCollectionDataset(userDataset, response);
                }
                else if (response != null && response.Result == RequestResult.Success && response.ResponseObject.Count == 0)
                {
                    if (!string.IsNullOrEmpty(userDataset))
                    {
                        var resultDataset = new Types.DataSet(new[] { "ID" });
                        CreateDataset(userDataset, resultDataset);
                    }
                    Log(R.ActivityResultEmpty);
                }

                // No StatusId or User is set, so only Unauthorized produces an error.
                //check to see if the user was not authorized
                GetException(response.Result, new ErrorArgs());

            }
            catch (BelveNexException){throw;}
            catch (Exception ex) {
                throw new ActivityException(TwitterErrors.UnkownError, string.Format(R.ErrorTwitterFailed_f, ex.Message));
            }
            Progress = 90;
        }
    }
}
