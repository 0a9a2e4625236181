/*
 * Builds a Facebook account record from the activity's inputs, has its access token handled, and
 * stores it under a session name so later activities can look it up instead of carrying their own
 * credentials. Required fields are checked first, then the credentials and key settings are copied
 * onto the record, then the token step runs. The record is added to the action's sessions only if
 * that step returns NoError.
 */
using System;
using System.Windows.Automation;
using BelveNex.Resources.Plugins.Network;
using BelveNex.Plugins.Network.Actions;
using BelveNex.Plugins.Network.Constructs;
using BelveNex.Plugins.Network.Binders.Facebook;
using System.Data.Common;
using BelveNex.Plugins.Network.Activities.Facebook;
using BelveNex.Plugins.Runtime;
using BelveNex.Plugins.Types;
using BelveNex.Plugins.Network.Core;

namespace BelveNex.Plugins.Network.Runtime.Activities.Facebook
{
    /// <summary>
    /// Executes the Facebook Create Session Activity.
    /// </summary>
    [ActivityRuntime(Executes = typeof(CreateSessionActivity))]
    public class CreateSessionRuntime : ActivityRuntime
    {
        /// <summary>
        /// Create a facebook session account.
        /// </summary>
        protected override void ExecuteStep(ExecuteArgs args)
        {
            CreateSessionBinder binder = args.Binder as CreateSessionBinder;
            FBConstruct accountinfo = new FBConstruct();
            TokenValidity tokencontrol = new TokenValidity();
            // Runs before any field is copied, so a missing required input stops the activity
            // before the token step is reached.
            NullCheck(binder);
         
            accountinfo.UserEmail = binder.UserEmail;
            accountinfo.UserPassword = binder.UserPassword;
            accountinfo.AppID = binder.AppID;
            accountinfo.PageID = binder.PageID;
            accountinfo.AppSecret = binder.AppSecret;
            accountinfo.bAutoExtendToken = binder.bAutoExtendToken;

            FacebookErrors err = tokencontrol.DealWithAccessToken(accountinfo, this);

            if (err != FacebookErrors.NoError)
            {
                // The token step's error code and its label become the activity failure, so no
                // session is stored when that step fails.
                throw new ActivityException(err, err.GetLabel());
            }

            // The record is kept under the binder's session name, which is the name other Facebook
            // activities use to find it.
            Action.Sessions.Add(binder.SessionName, accountinfo);
        }

        /// <summary>
        /// check null 
        /// </summary>
        private void NullCheck(CreateSessionBinder binder)
        {
            binder.RFilter(binder.UserEmail, "UserEmail");
            binder.RFilter(binder.UserPassword, "UserPassword");
            // AppID and AppSecret are checked only for a custom key; with any other key type they
            // may be left empty.
            if (binder.KeyType == KeyMode.CustomKey)
            {
                binder.RFilter(binder.AppID, "AppID");
                binder.RFilter(binder.AppSecret, "AppSecret");
            }
        }

    }

}
