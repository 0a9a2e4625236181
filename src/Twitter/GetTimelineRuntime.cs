/*
 * Fetches a timeline into a dataset. Types whose string form is "public" or "friends" are
 * rejected. The binder's name/value parameters set ids, count and page. The Mine type calls
 * UserTimeline with UserTimelineOptions, and any other type calls HomeTimeline with
 * TimelineOptions. A successful reply with entries fills the dataset. A successful empty reply
 * makes an ID-only dataset and logs the empty result. The result always ends in GetException.
 */
using BelveNex.Plugins.Network.Activities.Twitter;
using BelveNex.Plugins.Network.Actions;
using BelveNex.Plugins.Network.Binders.Twitter;
using BelveNex.Plugins.Network.Runtime;
using BelveNex.Plugins.Runtime;
using BelveNex.Plugins.Types;
using BelveNex.Resources.Plugins.Network;
using System;
using Twitterizer;
using BelveNex.Plugins;

namespace BelveNex.Plugins.Network.Runtime.Activities.Twitter
{
    [ActivityRuntime(Executes = typeof(GetTimelineActivity))]
    public class GetTimelineRuntime : TwitterRuntime
    {
        // This method implements the guts of your activity exection
        protected override void ExecuteStep(ExecuteArgs args)
        {
            var binder = (GetTimelineBinder)args.Binder;

            var rDataset = binder.RDataset;
            var type = binder.Type;

            // The check compares the type's string form without regard to case, so a member named
            // Public or Friends is caught here, before any request is made.
            if (string.Equals(type.ToString(), "public", StringComparison.InvariantCultureIgnoreCase) ||
              string.Equals(type.ToString(), "friends", StringComparison.InvariantCultureIgnoreCase))
            {
                throw new ActivityException(TwitterErrors.ParameterOutOfRange, string.Format(R.ErrorDeprecatedFound, type.ToString()));                            
            }
            
            base.Progress = 30;

            Log(R.ActivityRunningTwitterGetTimeline, type, rDataset);

            // These are the defaults when a parameter is absent: 0 for the ids, -1 for count and
            // page, and an empty screen name.
            ulong SinceId = 0;
            ulong MaxId = 0;
            int Results = -1;
            int Page = -1;
            ulong UserId = 0;
            string ScreenName = string.Empty;

            try
            {
                foreach (var parameter in binder.NameValueCollection)
                {
                    // Names and values are evaluated first. Names are then lowercased, so
                    // "Since_ID" matches since_id. Unknown names are skipped, and a name given
                    // twice keeps its last value.
                    var name = Evaluate(parameter.Name);
                    var value = Evaluate(parameter.Value);

                    // A non-numeric value throws FormatException, and a negative one for a UInt64
                    // throws OverflowException; the generic catch reports both as TwitterFailed.
                    if (name.ToLower().Equals("since_id")) SinceId = Convert.ToUInt64(value);
                    else if (name.ToLower().Equals("max_id")) MaxId = Convert.ToUInt64(value);
                    else if (name.ToLower().Equals("count")) Results = Convert.ToInt32(value);
                    else if (name.ToLower().Equals("page")) Page = Convert.ToInt32(value);
                    else if (name.ToLower().Equals("user_id")) UserId = Convert.ToUInt64(value);
                    else if (name.ToLower().Equals("screen_name")) ScreenName = value;
                }

                var tokens = CreateOAuthTokens(binder);
                TwitterResponse<TwitterStatusCollection> timelineResponse;
                if (type == TimelineType.Mine)
                {
                    var userTimeline = new UserTimelineOptions();
                    // A number's ToString is never empty or whitespace, so this assignment and the
                    // numeric ones below always run: with no parameters, UserId is 0, the ids are
                    // 0, and Count and Page are -1.
                    if (!string.IsNullOrWhiteSpace(UserId.ToString()))
                        userTimeline.UserId = UserId;
                    // The screen name is the only option here that is set just when a value was
                    // supplied.
                    if (!string.IsNullOrWhiteSpace(ScreenName))
                        userTimeline.ScreenName = ScreenName;
                    if (!string.IsNullOrWhiteSpace(SinceId.ToString()))
                        userTimeline.SinceStatusId = SinceId;
                    if (!string.IsNullOrWhiteSpace(MaxId.ToString()))
                        userTimeline.MaxStatusId = MaxId;
                    if (!string.IsNullOrWhiteSpace(Results.ToString()))
                        userTimeline.Count = Results;
                    if (!string.IsNullOrWhiteSpace(Page.ToString()))
                        userTimeline.Page = Page;
                    timelineResponse = TwitterTimeline.UserTimeline(tokens, userTimeline);
                }
                else
                {
                    var options = new TimelineOptions();
                    if (!string.IsNullOrWhiteSpace(SinceId.ToString()))
                        options.SinceStatusId = SinceId;
                    if (!string.IsNullOrWhiteSpace(MaxId.ToString()))
                        options.MaxStatusId = MaxId;
                    if (!string.IsNullOrWhiteSpace(Results.ToString()))
                        options.Count = Results;
                    if (!string.IsNullOrWhiteSpace(Page.ToString()))
                        options.Page = Page;
                    // Every type other than Mine, after the deprecated ones are rejected, reads
                    // the home timeline.
                    timelineResponse = TwitterTimeline.HomeTimeline(tokens, options);
                }

                base.Progress = 60;
                // ResponseObject is only counted when the reply is non-null and successful.
                if (timelineResponse != null && timelineResponse.Result == RequestResult.Success && timelineResponse.ResponseObject.Count > 0)
                {
                    CreateStatusCollectionDataset(rDataset, timelineResponse);
                }
                else if (timelineResponse != null && timelineResponse.Result == RequestResult.Success && timelineResponse.ResponseObject.Count == 0)
                {
                    // With no dataset name, nothing is created and only the empty result is
                    // logged.
                    if (!string.IsNullOrEmpty(rDataset))
                    {

                        DataSet empty = new DataSet(new[] { "ID" });

                        CreateDataset(rDataset, empty);
                    }
                    Log(R.ActivityResultEmpty);
                }
                // GetException receives the result with no details. A null response throws
                // NullReferenceException here, which the generic catch reports as TwitterFailed.
                GetException(timelineResponse.Result, new ErrorArgs());
            }
            catch (BelveNexException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new ActivityException(TwitterErrors.TwitterFailed, string.Format(R.ErrorTwitterFailed_f, ex.Message));
            }
            base.Progress = 90;
        }
    }
}
