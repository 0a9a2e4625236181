/*
 * Fetches Facebook page analytics and hands the figures back to the workflow. The step first runs
 * the login field checks. It then takes its FBConstruct either from a stored session or from the
 * binder's own credentials, and adds the metric, time period and dataset name. After making sure
 * the access token is usable, it calls Facebookclient.Analytics. Each figure goes to its output
 * variable when one is named, and the returned table becomes a dataset when it has columns.
 * Progress is set to 30, 60 and 90 along the way.
 */
using System;
using BelveNex.Plugins.Runtime;
using BelveNex.Plugins.Network.Actions;
using BelveNex.Plugins.Types;
using BelveNex.Plugins.Network.Binders.Facebook;
using BelveNex.Plugins.Network.Core;
using BelveNex.Plugins.Network.Constructs;

namespace BelveNex.Plugins.Network.Runtime.Activities.Facebook
{
    [ActivityRuntime(Executes = typeof(BelveNex.Plugins.Network.Activities.Facebook.AnalyticsActivity))]
    public class AnalyticsRuntime : ActivityRuntime
    {
        protected override void ExecuteStep(ExecuteArgs args)
        {
            var binder = args.Binder as AnalyticsBinder;

            var client = new Facebookclient();

            var tokencontrol = new TokenValidity();
            FBConstruct userInput;

            DataSet dataSet = null;

            NullCheck(binder);

            // With automatic token extension off, the user account file must already exist, or the
            // step stops with ErrorTokenExtend.
            if ((!binder.bAutoExtendToken))
            {
                if (System.IO.File.Exists(FacebookSystemProperties.UserAcctFilePath()) != true)
                {
                    throw (new ActivityException(FacebookErrors.ErrorTokenExtend, Resources.Plugins.Network.R.ErrorFacebookNoAccount));
                }
            }

            // With the BelveNexEngine provider, the construct comes from Action.Sessions under
            // SessionName, so its credentials come from that session rather than from this step's
            // fields.
            if (binder.Provider == ConnectionType.BelveNexEngine)
            {
                if (Action.Sessions[binder.SessionName] == null)
                {
                    throw new ActivityException(FacebookErrors.ErrorNoSession, Resources.Plugins.Network.R.ErrorCreateSession);
                }

                userInput = (FBConstruct)Action.Sessions[binder.SessionName];
            }
            else
            {
                userInput = new FBConstruct();

                userInput.UserEmail = binder.RFilter(binder.UserEmail, "UserEmail");
                userInput.UserPassword = binder.RFilter(binder.UserPassword, "UserPassword");
                userInput.AppID = binder.AppID;
                userInput.PageID = binder.PageID;
                userInput.AppSecret = binder.AppSecret;
                userInput.bAutoExtendToken = binder.bAutoExtendToken;
            }



            // These three are set on the construct in both branches, including one taken from a
            // session.
            userInput.Metric = binder.Metric;
            userInput.TimePeriod = binder.TimePeriod;
            userInput.AnalyticsDataSet = binder.AnalyticsDataSet;
            Progress = 30;

            // The token has to be valid before the analytics call; any result other than NoError stops
            // the step with that error code and its label.
            FacebookErrors ret = tokencontrol.DealWithAccessToken(userInput, this);

            if (ret != FacebookErrors.NoError)
            {
                throw new ActivityException(ret, ret.GetLabel());
            }

             // dataSet starts as null and is passed by reference, so it stays null unless
             // Analytics assigns it.
             client.Analytics(userInput, ref dataSet, this);

            // An empty or missing variable name skips that figure instead of failing.
            if (!string.IsNullOrEmpty(binder.TotalLikesVar))
                UpdateVariable(binder.TotalLikesVar, userInput.TotalLikes);
            if (!string.IsNullOrEmpty(binder.FriendsFansVar))
                UpdateVariable(binder.FriendsFansVar, userInput.FriendsFans);
            if (!string.IsNullOrEmpty(binder.PeopleTalkingAboutVar))
                UpdateVariable(binder.PeopleTalkingAboutVar, userInput.PeopleTalkingAbout);
            if (!string.IsNullOrEmpty(binder.WeeklyTotalReachVar))
                UpdateVariable(binder.WeeklyTotalReachVar, userInput.WeeklyTotalReach);
            if (!string.IsNullOrEmpty(binder.EngagedUsersVar))
                UpdateVariable(binder.EngagedUsersVar, userInput.EngagedUsers);
            if (!string.IsNullOrEmpty(binder.ViralityVar))
                UpdateVariable(binder.ViralityVar, userInput.Virality);

            Progress = 60;

            // A null table, or one with no columns, creates no dataset.
            if (dataSet != null && dataSet.Columns.Count > 0)
            {
                CreateDataset(binder.AnalyticsDataSet, dataSet);
            }

           
            Progress = 90;
        }

        /// <summary>
        /// Passes the login fields through RFilter only when no session name is given, and AppID
        /// and AppSecret only for KeyMode.CustomKey. The returned values are discarded, so these
        /// calls matter only for what RFilter does beyond returning a value.
        /// </summary>
        private void NullCheck(AnalyticsBinder binder)
        {
            if (string.IsNullOrWhiteSpace(binder.SessionName))
            {
                binder.RFilter(binder.UserEmail, "UserEmail");
                binder.RFilter(binder.UserPassword, "UserPassword");
                if (binder.KeyType == KeyMode.CustomKey)
                {
                    binder.RFilter(binder.AppID, "AppID");
                    binder.RFilter(binder.AppSecret, "AppSecret");
                }
            }
        }
    }
}
