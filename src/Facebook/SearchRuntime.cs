/*
 * Runs a Facebook search and writes the results into a named dataset. The account record comes
 * either from a stored session or from credentials on the activity. The search settings (type,
 * query, location and distance, place, user, time window and limit) are then set on it. The access
 * token step must return NoError before the client searches, and the data it returns becomes the
 * dataset. Progress moves to 30, 60 and 90 as each stage finishes.
 */
using System;
using System.IO;
using System.Windows.Automation;

using BelveNex.Plugins.Network.Actions;
using BelveNex.Plugins.Runtime;
using BelveNex.Plugins.Types;
using BelveNex.Utilities.v10;
using BelveNex.Plugins.Network.Binders.Facebook;
using BelveNex.Plugins.Network.Core;
using BelveNex.Plugins.Network.Constructs;
using BelveNex.Plugins.Network.Activities.Facebook;
using BelveNex.Resources.Plugins.Network;
namespace BelveNex.Plugins.Network.Runtime.Activities.Facebook
{
    /// <summary>
    /// Executes the Facebook Search Activity.
    /// </summary>
    [ActivityRuntime(Executes = typeof(SearchActivity))]
    public class SearchRuntime : ActivityRuntime
    {
        /// <summary>
        /// Search the geo-located checkin places, user's profile, fan page, topics on the platform,etc
        /// </summary>
        protected override void ExecuteStep(ExecuteArgs args)
        {
            
            var sbinder = args.Binder as SearchBinder;
            Facebookclient client = new Facebookclient();
            TokenValidity tokencontrol = new TokenValidity();
            FBConstruct accountinfo;
            Types.DataSet ds = null;

            // Required inputs are checked first, so a missing field stops the activity before the
            // account file check or the session lookup.
            NullCheck(sbinder);
            
            //if no automatic extension of token (meaning do not auto extend)
            if (!sbinder.bAutoExtendToken)
            {
                //if facebook account not exist
                if (!File.Exists(FacebookSystemProperties.UserAcctFilePath()))
                    throw new ActivityException(FacebookErrors.COULDNT_FIND_AN_ACCOUNT, R.ErrorFacebookNoAccount);
            }

            //if session
            if (sbinder.Provider == ConnectionType.BelveNexEngine)
            {
                //check if variable is null or not defined.
                if (Action.Sessions[sbinder.SessionName] == null)
                {
                    // With the engine provider there must be a record stored under the session
                    // name, for instance one left by the create-session step; if there is none,
                    // the activity stops with VARIABLE_NOT_EXISTS.
                    throw new ActivityException(FacebookErrors.VARIABLE_NOT_EXISTS, R.ErrorCreateSession);
                }
                accountinfo = (FBConstruct)Action.Sessions[sbinder.SessionName];

            }
            else //Provider is information in the actvity
            {
                // With credentials taken from the activity, a fresh record is built on each run
                // and is not stored in the sessions.
                accountinfo = new FBConstruct();

                accountinfo.UserEmail = sbinder.UserEmail;
                accountinfo.UserPassword = sbinder.UserPassword;
                accountinfo.AppID = sbinder.AppID;
                accountinfo.AppSecret = sbinder.AppSecret;
                accountinfo.PageID = sbinder.PageID;
                accountinfo.bAutoExtendToken = sbinder.bAutoExtendToken;
            }

            // The search settings are set on the record whichever way it was obtained.
            accountinfo.SearchType = sbinder.SearchType;
            accountinfo.QueryParam = sbinder.QueryParam;
            accountinfo.Latitude = sbinder.Latitude;
            accountinfo.Longitude = sbinder.Longitude;
            accountinfo.Distance = sbinder.Distance;
            accountinfo.PlaceID = sbinder.PlaceID;


            accountinfo.bUseFriendName = sbinder.bUseFriendName;
            accountinfo.SpecificUser = sbinder.SpecificUser;

            accountinfo.Since = sbinder.Since;
            accountinfo.Until = sbinder.Until;
            accountinfo.Limit = sbinder.Limit;


            Progress = 30;

            // The token must be valid or extended before the search runs; any result other than
            // NoError stops the activity with that error's label.
            FacebookErrors err = tokencontrol.DealWithAccessToken(accountinfo, this); 

            if (err != FacebookErrors.NoError)
            {
                throw new ActivityException(err, err.GetLabel());
            }
            
            // The client fills ds through the out parameter, and that result is passed as given to
            // CreateDataset under the binder's dataset name.
            client.Search(accountinfo, this, out ds);
            Progress = 60;

            CreateDataset(sbinder.SearchDataSet, ds);

            Progress = 90;
        }

        /// <summary>
        /// Validates the required fields of the activity.
        /// </summary>
        private void NullCheck(SearchBinder binder)
        {
            // The dataset name is always required. QueryParam is required for location, hometown,
            // school, playlist, page and ad account searches, and for user ID searches that don't
            // use a friend name. For example, a user ID search with bUseFriendName true skips
            // QueryParam and requires SpecificUser instead.
            binder.RFilter(binder.SearchDataSet, "SearchDataSet");
            if (binder.SearchType == SearchTypes.SearchTypeUserLocation || binder.SearchType == SearchTypes.SearchTypeUserHometown
                || (binder.SearchType == SearchTypes.SearchTypeUserId && !binder.bUseFriendName) ||
                (binder.SearchType == SearchTypes.SearchTypeAdAccount || binder.SearchType == SearchTypes.SearchTypeSchool || binder.SearchType == SearchTypes.SearchTypePlaylist || binder.SearchType == SearchTypes.SearchTypePage))
                binder.RFilter(binder.QueryParam, "QueryParam");

            if (binder.SearchType == SearchTypes.SearchTypeUserId && binder.bUseFriendName)
                binder.RFilter(binder.SpecificUser, "SpecificUser");


            // Credentials are checked only when no session name is given; a name of only
            // whitespace counts as none.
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
