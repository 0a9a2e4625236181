/*
 * Fetches direct messages, either sent ones or received ones depending on the binder's
 * MessageType, and writes them to the binder's dataset. Optional paging parameters come from the
 * binder's name/value pairs: since_id, max_id, count and page. Each name and value is evaluated
 * before use. The parsed values fill the matching options object, the response is turned into a
 * five-column dataset, and GetException then raises an error for an Unauthorized result.
 */
using System;
using BelveNex.Plugins.Network.Activities.Twitter;
using BelveNex.Plugins.Network.Binders.Twitter;
using BelveNex.Plugins.Runtime;
using BelveNex.Resources.Plugins.Network;
using BelveNex.Plugins.Network.Actions;

namespace BelveNex.Plugins.Network.Runtime.Activities.Twitter
{
    [ActivityRuntime(Executes = typeof(GetDirectMessagesActivity))]
    public class GetDirectMessagesRuntime : TwitterRuntime 
    {
        protected override void ExecuteStep(ExecuteArgs args) 
        {
            var binder = args.Binder as GetDirectMessagesBinder;
            var userDataset = binder.RDataset;
            var type = binder.MessageType;

            Progress = 30;

            Log(R.ActivityRunningTwitterGetDirectMessages, type);
            

            // These defaults go to the options object whenever a parameter is absent: 0 for both
            // IDs and -1 for count and page.
            long sinceId = 0;
            long maxId = 0;
            int count = -1;
            int page = -1;

            try
            {
                // Names are compared in lower case, so "Count" and "COUNT" both set count. Unknown
                // names are ignored, and a repeated name keeps its last value. A value that will
                // not convert throws, and that is wrapped as UnkownError below.
                foreach (var param in binder.NameValueCollection)
                {
                    var name = Evaluate(param.Name);
                    var value = Evaluate(param.Value);
                    if (name.ToLower().Equals("since_id"))
                        sinceId = Convert.ToInt64(value);
                    else if(name.ToLower().Equals("max_id"))
                        maxId = Convert.ToInt64(value);
                    else if(name.ToLower().Equals("count"))
                        count = Convert.ToInt32(value);
                    else if(name.ToLower().Equals("page"))
                        page = Convert.ToInt32(value);
                }

                var tokens = CreateOAuthTokens(binder);

                Twitterizer.TwitterResponse<Twitterizer.TwitterDirectMessageCollection> response;

                // Any type other than Sent reads received messages.
                if (type == DirectMessageType.Sent)
                {
                    var dmSentOptions = new Twitterizer.DirectMessagesSentOptions();
                    dmSentOptions.SinceStatusId = sinceId;
                    dmSentOptions.MaxStatusId = maxId;
                    dmSentOptions.Count = count;
                    dmSentOptions.Page = page;

                    response = Twitterizer.TwitterDirectMessage.DirectMessagesSent(tokens, dmSentOptions);
                }
                else
                {
                    var dmOptions = new Twitterizer.DirectMessagesOptions();
                    dmOptions.SinceStatusId = sinceId;
                    dmOptions.MaxStatusId = maxId;
                    dmOptions.Count = count;
                    dmOptions.Page = page;

                    response = Twitterizer.TwitterDirectMessage.DirectMessages(tokens, dmOptions);
                }

                Progress = 60;

                // Called before the error check, so a dataset with headers only is written even
                // when the request was refused.
                CreateDirectMessageCollectionDataset(userDataset, response);
                
                // No StatusId or User is set, so only Unauthorized produces an error here.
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
