/*
 * Drops a stored Facebook account record from the action's sessions by name, undoing what the
 * create-session step stored.
 */
using System;
using System.Collections.Generic;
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
    /// Executes the Facebook Logout Activity.
    /// </summary>
    [ActivityRuntime(Executes = typeof(EndSessionActivity))]
    public class EndSessionRuntime : ActivityRuntime
    {
        /// <summary>
        /// Remove the corresponding facebook session account.
        /// </summary>
        protected override void ExecuteStep(ExecuteArgs args)
        {
            EndSessionBinder binder = args.Binder as EndSessionBinder;

            //check if variable is null or not defined.
            if (string.IsNullOrEmpty(binder.SessionName) || string.IsNullOrWhiteSpace(binder.SessionName))
            {
                // A name that is null, empty or only whitespace fails with INVALID_VARIABLE_NAME
                // before the sessions are touched.
                throw new ActivityException(FacebookErrors.INVALID_VARIABLE_NAME, R.ErrorFacebookNullValue);
            }
            // The name is used exactly as given, so the record stored under it is no longer found
            // by later activities that look it up.
            Action.Sessions.Remove(binder.SessionName);
        }
    }
}
