/*
 * Deletes one status, either the one whose ID the binder gives or, when no ID is given, the first
 * status returned by the authenticated user's timeline. It puts the deleted status's text into the
 * binder's variable, and into a status dataset when a dataset name is set. A failed or empty
 * result creates a dataset with only an ID column. It then passes the request result to
 * GetException, which turns a refused token or a missing status into an ActivityException.
 * Progress moves 30, 60, 90 as the step advances.
 */
using System;
using BelveNex.Plugins.Network.Actions;
using BelveNex.Plugins.Network.Activities.Twitter;
using BelveNex.Plugins.Network.Binders.Twitter;
using BelveNex.Plugins.Runtime;
using BelveNex.Resources.Plugins.Network;

namespace BelveNex.Plugins.Network.Runtime.Activities.Twitter
{
    [ActivityRuntime(Executes = typeof(DeleteStatusActivity))]
    public class DeleteStatusRuntime : TwitterRuntime {
        protected override void ExecuteStep(ExecuteArgs args) 
        {
            var binder = args.Binder as DeleteStatusBinder;
            string id;
            // An ID made only of whitespace counts as no ID and selects the timeline path.
            if (!string.IsNullOrWhiteSpace(binder.Id))
            {
                id = binder.Id;
                Log(R.ActivityRunningTwitterDeleteStatusById, id);
            }
            else
            {
                Log(R.ActivityRunningTwitterDeleteStatus);
                id = string.Empty;
            }
            

            string variable = binder.RVariable;
            string datasetName = binder.Dataset;

            Progress = 30;

            try
            {
                // Created empty so the timeline path still has a response to inspect when nothing
                // is deleted.
                var response = new Twitterizer.TwitterResponse<Twitterizer.TwitterStatus>();
                var tokens = CreateOAuthTokens(binder);
                Twitterizer.TwitterResponse<Twitterizer.TwitterStatusCollection> statusResponse;

                if (string.IsNullOrEmpty(id))
                {
                    statusResponse = Twitterizer.TwitterTimeline.UserTimeline(tokens);
                    // The timeline's result is handed on, so a refused token reaches GetException.
                    response.Result = statusResponse.Result;
                    // With a failed or empty timeline no delete is made, so response keeps only
                    // the timeline's Result and no ResponseObject. That sends it to the branch
                    // that writes the ID-only dataset.
                    if (statusResponse.Result == Twitterizer.RequestResult.Success && statusResponse.ResponseObject.Count > 0)
                    {
                        response = Twitterizer.TwitterStatus.Delete(tokens, statusResponse.ResponseObject[0].Id);
                    }
                }
                else
                {
                    // A non-numeric ID makes Convert.ToDecimal throw, and the general catch below
                    // wraps that as UnkownError.
                    response = Twitterizer.TwitterStatus.Delete(tokens, Convert.ToDecimal(id));
                }

                Progress = 60;

                if (response != null)
                {
                    if (response.Result == Twitterizer.RequestResult.Success && response.ResponseObject != null)
                    {
                        if (!string.IsNullOrEmpty(response.ResponseObject.Text))
                        {
                            // Only a deleted status with non-empty text updates the variable and
                            // dataset; empty text just logs an empty result.
                            UpdateVariable(variable, response.ResponseObject.Text);

                            if (!string.IsNullOrEmpty(datasetName))
                            {
                               CreateStatusDataset(datasetName, response);
                            }
                        }
                        else
                        {
                            Log(R.ActivityResultEmpty);
                        }
                    }
                    else
                    {
                        if (!string.IsNullOrEmpty(datasetName))
                        {
                            // Failure or no deletion still yields a dataset, holding just an ID
                            // column and no rows.
                            var resultDataset = new Types.DataSet(new[] { "ID" });
                            CreateDataset(datasetName, resultDataset);
                        }
                        Log(R.ActivityResultEmpty);
                    }
                }
                else
                {
                    throw new ActivityException(TwitterErrors.UnkownError, R.ErrorTwitterFailed);
                }
                    
                //check to see if the user was not authorized
                var arg = new ErrorArgs
                {
                    StatusId = id
                };
                // FileNotFound becomes FailedToFindStatus only when an ID was given, because
                // GetException needs a non-empty StatusId; on the timeline path it raises nothing.
                GetException(response.Result, arg);
            
                
            }
            catch (BelveNexException){throw;}
            catch (Exception ex) {
                // BelveNexException and its subclasses are rethrown unchanged by the preceding
                // catch; any other exception, such as a conversion or network error, is wrapped
                // here with its message.
                throw new ActivityException(TwitterErrors.UnkownError, string.Format(R.ErrorTwitterFailed_f, ex.Message));
            }

            // Reached only when no exception escaped the try block.
            Progress = 90;

        }
    }
}
