/*
 * Runs an HTTP GET for a GetActivity and delivers the response to a file, a variable, a dataset or
 * any mix of these. A named file is checked against the overwrite setting before anything is
 * logged or sent. The request is built from the binder's construct and run through
 * ThreadExecution. Abort and BelveNex exceptions pass straight through. Other failures are mapped
 * by GetException, with any certificate error attached.
 */
using System;
using BelveNex.Plugins;
using BelveNex.Plugins.Network.Actions;
using BelveNex.Plugins.Network.Activities.Http;
using BelveNex.Plugins.Network.Constructs;
using BelveNex.Plugins.Network.Http;
using BelveNex.Plugins.Network.Binders.Http;
using BelveNex.Plugins.Runtime;
using BelveNex.Plugins.Types;
using BelveNex.Plugins.Network;
using BelveNex.Resources;
using BelveNex.Resources.Plugins.Network;


namespace BelveNex.Plugins.Network.Runtime.Activities.Http
{
    /// <summary>
    /// Performs an HTTP GET activity.
    /// </summary>
    [ActivityRuntime(Executes = typeof(GetActivity))]
    public class GetRuntime : HttpRuntime
    {
        /// <summary>
        /// Runtime execution engine - custom for each activity. 
        /// </summary>
        protected override void ExecuteStep(ExecuteArgs args)
        {
            GetBinder binder = args.Binder as GetBinder;

            if (!String.IsNullOrEmpty(binder.File))
            {
                // With OverwriteFile off, an existing target file stops the activity with
                // ErrorFileAlreadyExist before any request is made; with it on, this check is
                // skipped.
                if (!binder.OverwriteFile && System.IO.File.Exists(binder.File))
                    throw new ActivityException(HttpError.ErrorFileAlreadyExist, R.ErrorFileAlreadyExist_f, binder.File);
            }

            // The log names the file when one is set, otherwise the result variable, which may
            // itself be empty.
            if (!String.IsNullOrEmpty(binder.File))
            {
                Log(R.ActivityRunningHttpGet_File, binder.RUrl, binder.File);
            }
            else
            {
                Log(R.ActivityRunningHttpGet_Var, binder.RUrl, binder.ResultVariable);
            }

            Progress = 30;
            HttpClient client = null;

            try
            {
                HttpConstruct hc = GetHttpConstruct(binder);
                if (!String.IsNullOrEmpty(binder.ResultVariable))
                    hc.ReturnData = true;
                if (!String.IsNullOrEmpty(binder.ResultDataset))
                    hc.ReturnDataset = true;

                // OutputFile is assigned unconditionally, so an empty File is passed on to the
                // construct as it is.
                hc.OutputFile = binder.File;

                client = new HttpClient(hc);
                client.Init();

                ThreadExecution.Function cfn = delegate()
                {
                    client.HttpGet(binder.RUrl);
                };

                // ThreadExecution.Execute receives the delegate and this runtime; the delegate
                // captures client and binder.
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
                // Only a constructed client can report a certificate error; if construction
                // failed, ErrorArgs is passed on without one.
                if (client != null)
                    ea.CertError = client.CertError;
                GetException(ex, ea);
            }


            if (!String.IsNullOrEmpty(binder.ResultVariable))
            {
                if (client != null)
                    UpdateVariable(binder.ResultVariable, client.ResultData);
            }

            if (!String.IsNullOrEmpty(binder.ResultDataset))
            {
                DataSet data = new DataSet(new string[] { "RequestHeader", "RequestCookies", "Data", "ResponseHeader", "ResponseCookies", "Log" });

                // One row is added, its values in the same order as the column names; Progress
                // moves to 85 only on this dataset path.
                if (client != null)
                    data.Rows.Add(data.CreateRow(client.RequestHeader, client.RequestCookies, client.ResultData, client.ResponseHeader, client.ResponseCookies, client.Log));

                Progress = 85;
                CreateDataset(binder.ResultDataset, data);
            }

        }


    }
}
