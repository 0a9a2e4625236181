using System;
using System.IO;
using System.Windows.Automation;

using BelveNex.Plugins.Network.Actions;
using BelveNex.Plugins.Runtime;
using BelveNex.Plugins.Types;
using BelveNex.Utilities.v10;
using BelveNex.Utilities.v10.Filter;
using BelveNex.Plugins.Network.Binders.Facebook;
using BelveNex.Plugins.Network.Core;
using BelveNex.Plugins.Network.Constructs;
using BelveNex.Plugins.Network.Activities.Facebook;
using BelveNex.Resources.Plugins.Network;

namespace BelveNex.Plugins.Network.Runtime.Activities.Facebook
{
    /// <summary>
    /// Executes the Facebook Update Status Activity.
    /// </summary>
    [ActivityRuntime(Executes = typeof(UpdateStatusActivity))]
    public class UpdateStatusRuntime : ActivityRuntime
    {
        /// <summary>
        /// Post a message on your profile's status or update a corresponding fan page's status. You can also choose to update status into a specific or current group that you are in.
        /// </summary>
        protected override void ExecuteStep(ExecuteArgs args)
        {
            var ubinder = args.Binder as UpdateStatusBinder;
            Facebookclient client = new Facebookclient();
            TokenValidity tokencontrol = new TokenValidity();
            FBConstruct accountinfo = null;

            NullCheck(ubinder);

            //if no automatic extension of token (meaning do not auto extend)
            if (!ubinder.bAutoExtendToken)
            {
                //if facebook account not exist
                if (!File.Exists(FacebookSystemProperties.UserAcctFilePath()))
                    throw new ActivityException(FacebookErrors.COULDNT_FIND_AN_ACCOUNT, R.ErrorFacebookNoAccount);
            }

            //if session
            if (ubinder.Provider == ConnectionType.BelveNexEngine)
            {
                //check if variable is null or not defined.
                if (Action.Sessions[ubinder.SessionName] == null)
                {
                    throw new ActivityException(FacebookErrors.VARIABLE_NOT_EXISTS, R.ErrorCreateSession);
                }
                // Message is written onto the shared session construct, so it stays there for
                // later activities using this session.
                accountinfo = (FBConstruct)Action.Sessions[ubinder.SessionName];

            }
            else //Provider is information in the actvity
            {
                accountinfo = new FBConstruct();

                accountinfo.UserEmail = ubinder.UserEmail;
                accountinfo.UserPassword = ubinder.UserPassword;
                accountinfo.AppID = ubinder.AppID;
                accountinfo.PageID = ubinder.PageID;
                accountinfo.AppSecret = ubinder.AppSecret;
                accountinfo.bAutoExtendToken = ubinder.bAutoExtendToken;
            }
            accountinfo.Message = ubinder.Message;
            Progress = 30;
            // The token is checked after the message is set and before posting; any result other
            // than NoError stops the activity.
            FacebookErrors err = tokencontrol.DealWithAccessToken(accountinfo, this);

            if (err != FacebookErrors.NoError)
            {
                throw new ActivityException(err, err.GetLabel());
            }

            client.UpdateStatus(accountinfo, this);
            Progress = 60;

            Progress = 90;
        }
        /// <summary>
        /// Validates the required fields of the activity.
        /// </summary>
        private void NullCheck(UpdateStatusBinder binder)
        {
            // A message is always required, whether or not a session is used.
            binder.RFilter(binder.Message, "Message");

            // Login fields are required only when no session name is given; a custom key also
            // needs the app id and secret.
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
