/*
 * Runs a query activity. It checks the binder's inputs, then takes an FBConstruct either from a
 * named session or from the binder's own credentials. It makes sure a usable access token exists,
 * runs the query through Facebookclient and stores any returned DataSet under the binder's dataset
 * name. Progress rises to 30, 60 and 90 as each stage ends. The token step must come before the
 * query, because a failed token check throws and the query never runs.
 */
using System.IO;
using BelveNex.Plugins.Network.Binders.Facebook;
using BelveNex.Plugins.Network.Constructs;
using BelveNex.Plugins.Network.Core;
using BelveNex.Plugins.Runtime;
using BelveNex.Plugins.Types;
using BelveNex.Resources.Plugins.Network;

namespace BelveNex.Plugins.Network.Runtime.Activities.Facebook
{
    [ActivityRuntime(Executes = typeof(BelveNex.Plugins.Network.Activities.Facebook.QueryActivity))]
    public class QueryRuntime : ActivityRuntime
    {
        protected override void ExecuteStep(ExecuteArgs args)
        {
            var binder = args.Binder as QueryBinder;
            var client = new Facebookclient();
            var tokencontrol = new TokenValidity();
            DataSet ds = null;
            FBConstruct fb = null;

            NullCheck(binder);

            // Without automatic token extension the run stops here unless the stored user account
            // file already exists; with extension on, the file check is skipped entirely.
            if (!binder.bAutoExtendToken)
            {
                if (!File.Exists(FacebookSystemProperties.UserAcctFilePath()))
                {
                    throw new ActivityException(BelveNex.Plugins.Network.Actions.FacebookErrors.NoAccount, R.ErrorFacebookNoAccount);
                }
            }
            #region AMEngine
            if (binder.Provider == BelveNex.Plugins.Network.Actions.ConnectionType.BelveNexEngine)
            {
                if (Action.Sessions[binder.SessionName] == null)
                {
                    throw new ActivityException(BelveNex.Plugins.Network.Actions.FacebookErrors.CreateSessionFailed, R.ErrorCreateSession);
                }
                // The session entry is cast without a type check, so it must hold an FBConstruct,
                // or the cast throws InvalidCastException.
                fb = (FBConstruct)Action.Sessions[binder.SessionName];
            }
            #endregion
            #region 3rd party
            else
            {
                fb = new FBConstruct
                {
                    UserEmail = binder.UserEmail
                    ,
                    UserPassword = binder.UserPassword
                    ,
                    AppID = binder.AppID
                    ,
                    PageID = binder.PageID
                    ,
                    AppSecret = binder.AppSecret
                    ,
                    bAutoExtendToken = binder.bAutoExtendToken
                };
            }
            #endregion
            // Query is set after both branches, so a shared session FBConstruct has its Query
            // overwritten by this binder's query.
            fb.Query = binder.Query;

            Progress = 30;

            var err = tokencontrol.DealWithAccessToken(fb, this);
            if (err != BelveNex.Plugins.Network.Actions.FacebookErrors.NoError)
            {
                throw new ActivityException(err, err.GetLabel());
            }
            client.Query(fb, this, out ds);

            Progress = 60;

            // A null DataSet from the client creates no dataset, and the activity still finishes
            // without error.
            if (ds != null)
            {
                CreateDataset(binder.QueryDataset, ds);
            }

            Progress = 90;
        }

        /// <summary>
        /// Query and QueryDataset are always required; email and password only when no session name
        /// is given, and AppID and AppSecret only under CustomKey.
        /// </summary>
        private void NullCheck(QueryBinder binder)
        {
            binder.RFilter(binder.Query, "Query");
            binder.RFilter(binder.QueryDataset, "QueryDataset");

            if (string.IsNullOrWhiteSpace(binder.SessionName))
            {
                binder.RFilter(binder.UserEmail, "UserEmail");
                binder.RFilter(binder.UserPassword, "UserPassword");

                if (binder.KeyType == BelveNex.Plugins.Network.Actions.KeyMode.CustomKey)
                {
                    binder.RFilter(binder.AppID, "AppID");
                    binder.RFilter(binder.AppSecret, "AppSecret");
                }
            }
        }
    }
}
