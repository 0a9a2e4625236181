/*
 * Reads one status text into a result variable. With an id it asks for that status; with no id it
 * uses the first entry of the user's own timeline. When a dataset name is given, the status is
 * also stored in that dataset. Progress is set to 30, then 60, then 90. Library and conversion
 * errors become a TwitterFailed ActivityException, and each result that reaches the end goes to
 * GetException together with the id.
 */
using BelveNex.Plugins.Network.Activities.Twitter;
using BelveNex.Plugins.Network.Binders.Twitter;
using BelveNex.Plugins.Runtime;
using BelveNex.Resources.Plugins.Network;
using System;
using Twitterizer;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;
using BelveNex.Plugins.Network.Actions;
using BelveNex.Plugins.Network.Runtime;
using BelveNex.Plugins.Types;
using BelveNex.Plugins;

namespace BelveNex.Plugins.Network.Runtime.Activities.Twitter
{
    /// <summary>
    /// Links this runtime to GetStatusActivity, so that activity's steps run here.
    /// </summary>
    [ActivityRuntime(Executes = typeof(GetStatusActivity))]
    public class GetStatusRuntime : TwitterRuntime
    {
        // This method implements the guts of your activity exection
        protected override void ExecuteStep(ExecuteArgs args)
        {
            var binder = (GetStatusBinder)args.Binder;
            string id;
            // An id that is empty or only whitespace counts as no id, so the timeline path is
            // taken.
            if (!string.IsNullOrWhiteSpace(binder.Id))
            {
                id = binder.Id;
                Log(R.ActivityRunningTwitterGetStatusById, id);    
            }
            else
            {
                Log(R.ActivityRunningTwitterGetStatus);    
                id = string.Empty;
            }
            var rVariable = binder.RVariable;
            var dataset = binder.Dataset;
            base.Progress = 30;
            var text = string.Empty;
            
            try
            {            
                var tokens = CreateOAuthTokens(binder);
                // A new response object is built so that the timeline path can hand back the same
                // shape that TwitterStatus.Show returns.
                TwitterResponse<TwitterStatus> status = new TwitterResponse<TwitterStatus>();

                if (string.IsNullOrEmpty(id))
                {
                    var collection = TwitterTimeline.UserTimeline(tokens);
                    // The timeline's result is handed on; an empty timeline leaves no status.
                    status.Result = collection.Result;
                    if (collection.Result == RequestResult.Success && collection.ResponseObject.Count > 0)
                    {
                        status.ResponseObject = collection.ResponseObject[0];
                    }
                }
                else
                {
                    // A non-numeric id such as "abc" makes Convert.ToDecimal throw
                    // FormatException, which the generic catch below turns into TwitterFailed with
                    // that message.
                    status = TwitterStatus.Show(tokens, Convert.ToDecimal(id));
                }
                
                base.Progress = 60;
                if (status != null)
                {
                    if (status.Result == RequestResult.Success)
                    {
                        if (status.ResponseObject != null)
                        {
                            if (!string.IsNullOrEmpty(status.ResponseObject.Text))
                            {
                                // The text goes to the result variable first; the dataset is
                                // filled only when a dataset name was set.
                                UpdateVariable(rVariable, status.ResponseObject.Text);
                                if (!string.IsNullOrEmpty(dataset))
                                    CreateStatusDataset(dataset, status);
                            }
                            else
                            {
                                if (!string.IsNullOrEmpty(dataset))
                                {
                                    // With empty text, a named dataset is still created, holding a
                                    // single ID column and no rows, so later steps can find it.
                                    DataSet empty = new DataSet(new[] { "ID" });
                                    CreateDataset(dataset, empty);
                                }
                                Log(R.ActivityStatusEmpty);
                            }
                        }
                        else
                        {
                            Log(R.ActivityStatusEmpty);  
                        }
                    }
                    // Access and not-found results go on to GetException below.
                    else if (status.Result != RequestResult.Unauthorized && status.Result != RequestResult.FileNotFound)
                    {
                        throw new ActivityException(TwitterErrors.TwitterFailed, R.ErrorTwitterFailed);
                    }
                }

                // Every result that gets this far, including Success, is passed on with the id,
                // which is empty when the timeline path was used.
                var args_err = new ErrorArgs();
                args_err.StatusId = id;
                GetException(status.Result, args_err);   
            }
            catch (BelveNexException)
            {
                // Exceptions of the plugin's own type, including the ActivityException thrown
                // above, pass through unchanged instead of being wrapped again.
                throw;
            }
            catch (Exception ex)
            {
                // Any other failure, from the library or from converting the id, is reported as
                // TwitterFailed and carries the original message.
                throw new ActivityException(TwitterErrors.TwitterFailed, string.Format(R.ErrorTwitterFailed_f, ex.Message));
            }
            base.Progress = 90;
        }
    }
}
