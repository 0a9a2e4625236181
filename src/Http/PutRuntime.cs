/*
 * Runs an HTTP PUT for a PutActivity. If the put type is fromFile, the evaluated data must name an
 * existing file before anything is logged or sent. The request is built from the binder's
 * construct and sent by HttpPut through ThreadExecution. Abort and BelveNex exceptions are
 * rethrown. Other exceptions go to GetException, with any certificate error from the client. The
 * response data can then fill a variable, and a one-row dataset of request and response details
 * can be created.
 */
using System;

using BelveNex.Plugins;
using BelveNex.Plugins.Network.Actions;
using BelveNex.Plugins.Network.Activities.Http;
using BelveNex.Plugins.Network.Constructs;
using BelveNex.Plugins.Network.Http;
using BelveNex.Plugins.Network.Binders.Http;
using BelveNex.Plugins.Runtime;
using BelveNex.Plugins.Network;
using BelveNex.Resources;
using BelveNex.Resources.Plugins.Network;
using BelveNex.Plugins.Types;
using BelveNex.Plugins.Network.Data;


namespace BelveNex.Plugins.Network.Runtime.Activities.Http
{
    /// <summary>
    /// Performs an HTTP PUT activity.
    /// </summary>
    [ActivityRuntime(Executes = typeof(PutActivity))]
    public class PutRuntime : HttpRuntime
    {
        /// <summary>
        /// Runtime execution engine - custom for each activity. 
        /// </summary>
        protected override void ExecuteStep(ExecuteArgs args)
        {
            PutBinder binder = args.Binder as PutBinder;

            // The existence test checks the evaluated path, the one that is sent.
            if (!String.IsNullOrEmpty(binder.RData))
            {
                // Only fromFile reads RData as a path; other put types, or an empty RData, skip
                // the check.
                if (binder.Type == PutType.fromFile && !System.IO.File.Exists(binder.RData))
                {
                    throw new ActivityException(HttpError.ErrorFileNotExist, R.ErrorFileNotExist_f, binder.RData);
                }
            }

            // The log shows the put type, the evaluated data and the evaluated URL.
            Log(R.ActivityRunningHttpPut, binder.Type, binder.RData, binder.RUrl);

            Progress = 30;
            HttpClient client = null;

            try
            {
                // If building the construct or client throws, client stays null and the later
                // result steps skip their client reads.
                HttpConstruct hc = GetHttpConstruct(binder);
                if (!String.IsNullOrEmpty(binder.ResultVariable))
                    hc.ReturnData = true;
                if (!String.IsNullOrEmpty(binder.ResultDataset))
                    hc.ReturnDataset = true;

                client = new HttpClient(hc);
                client.Init();

                ThreadExecution.Function cfn = delegate()
                {
                    // HttpPut receives the evaluated URL and data together with the put type,
                    // inside a delegate run by ThreadExecution.Execute.
                    client.HttpPut(binder.RUrl, binder.RData, binder.Type);
                };

                ThreadExecution.Execute(cfn, this);
            }
            catch (AmAbortException)
            {
                // rethrow to allow plugin execution engine to process abort and/or continue logic
                throw;
            }
            catch (BelveNexException)
            {
                // rethrow
                throw;
            }
            catch (Exception ex)
            {
                // base class process error - will rethrow BelveNexException
                ErrorArgs ea = new ErrorArgs();
                if (client != null)
                    ea.CertError = client.CertError;
                GetException(ex, ea);
            }

            if (!String.IsNullOrEmpty(binder.ResultVariable))
            {
                // The variable is written only when a client exists; an empty variable name skips
                // this step.
                if (client != null)
                    UpdateVariable(binder.ResultVariable, client.ResultData);
            }

            if (!String.IsNullOrEmpty(binder.ResultDataset))
            {
                DataSet data = new DataSet(new string[] { "RequestHeader", "RequestCookies", "Data", "ResponseHeader", "ResponseCookies", "Log" });

                // The single row matches the six column names in order; with no client the dataset
                // is created empty.
                if (client != null)
                    data.Rows.Add(data.CreateRow(client.RequestHeader, client.RequestCookies, client.ResultData, client.ResponseHeader, client.ResponseCookies, client.Log));

                Progress = 85;
                CreateDataset(binder.ResultDataset, data);
            }

        }


    }
}
