/*
 * Reads the authenticated user's mentions timeline and writes each status as a row of an 11-column
 * status dataset. Paging comes from the binder's name/value pairs since_id, max_id, count and
 * page. These are evaluated, parsed and placed in a TimelineOptions object. An empty successful
 * result writes an ID-only dataset, while a failed one writes none before GetException checks for
 * Unauthorized.
 */
using System;
using BelveNex.Plugins.Network.Activities.Twitter;
using BelveNex.Plugins.Network.Actions;
using BelveNex.Plugins.Network.Binders.Twitter;
using BelveNex.Plugins.Runtime;
using BelveNex.Resources.Plugins.Network;
using Twitterizer;

namespace BelveNex.Plugins.Network.Runtime.Activities.Twitter
{
    [ActivityRuntime(Executes = typeof(GetMentionsActivity))]
    public class GetMentionsRuntime : TwitterRuntime 
    {
        protected override void ExecuteStep(ExecuteArgs args) 
        {
            var binder = args.Binder as GetMentionsBinder;
            var statusDataset = binder.RDataset;

            Progress = 30;

            Log(R.ActivityRunningTwitterGetMentions , statusDataset);
            
            // The status IDs are unsigned here, unlike the signed IDs used for direct messages.
            // The defaults are 0 for the IDs and -1 for count and page.
            ulong sinceId = 0;
            ulong maxId = 0;
            int count = -1;
            int page = -1;

            try
            {
                // Names are matched in lower case, and a repeated name overrides the earlier one.
                // A value that cannot be converted throws, and the catch below reports it as
                // UnkownError.
                foreach (var param in binder.NameValueCollection)
                {
                    var name = Evaluate(param.Name);
                    var value = Evaluate(param.Value);
                    if (name.ToLower().Equals("since_id"))
                        sinceId = Convert.ToUInt64(value);
                    else if(name.ToLower().Equals("max_id"))
                        maxId = Convert.ToUInt64(value);
                    else if(name.ToLower().Equals("count"))
                        count = Convert.ToInt32(value);
                    else if(name.ToLower().Equals("page"))
                        page = Convert.ToInt32(value);
                }

                var tokens = CreateOAuthTokens(binder);

                var options = new TimelineOptions
                {
                    SinceStatusId = sinceId,
                    MaxStatusId = maxId,
                    Count = count,
                    Page = page
                };

                var response = Twitterizer.TwitterTimeline.Mentions(tokens, options);

                Progress = 60;

                // Each status becomes one row through AddStatusMessage.
                if (response != null && response.Result == RequestResult.Success && response.ResponseObject.Count > 0)
                {
                    CreateStatusCollectionDataset(statusDataset, response);
                }
                else if (response != null && response.Result == RequestResult.Success && response.ResponseObject.Count == 0)
                {
                    if (!string.IsNullOrEmpty(statusDataset))
                    {
                        var resultDataset = new Types.DataSet(new[] { "ID" });
                        CreateDataset(statusDataset, resultDataset);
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
