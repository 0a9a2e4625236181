/*
 * Sends an HTTP PATCH with a string or file payload. The construct comes from one of two sources:
 * it is built from the binder for Provider.Variable, or it is cloned from a named session. In the
 * session case, the session's base URL is prepended to the URL and the expanded binder headers are
 * added. The client initialises and sends inside ThreadExecution.Execute. After that, the response
 * data can go to a variable, to a six-column dataset, or to both. The client reference is shared
 * between the request, error and result steps.
 */
namespace BelveNex.Plugins.Network.Runtime.Activities.Http
{
    using System;
    using System.Collections.Specialized;
    using System.IO;

    using BelveNex.Plugins.Network;
    using BelveNex.Plugins.Network.Activities.Http;
    using BelveNex.Plugins.Network.Actions;
    using BelveNex.Plugins.Network.Binders.Http;
    using BelveNex.Plugins.Network.Constructs;
    using BelveNex.Plugins.Network.Data;
    using BelveNex.Plugins.Network.Http;
    using BelveNex.Plugins.Runtime;
    using BelveNex.Plugins.Types;
    using BelveNex.Resources.Plugins.Network;

    [ActivityRuntime(
         Executes = typeof(PatchActivity))]
    public class PatchRuntime : HttpRuntime
    {
        protected override void ExecuteStep(ExecuteArgs args)
        {
            PatchBinder binder = args.Binder as PatchBinder;

            // A file-type payload is checked before any request is built, so a missing file fails
            // early with ErrorFileNotExist.
            if (!string.IsNullOrEmpty(binder.RData))
            {
                if (binder.Type == PatchType.File)
                {
                    if (!File.Exists(binder.RData))
                    {
                        throw new ActivityException(HttpError.ErrorFileNotExist, R.ErrorFileNotExist_f, binder.RData);
                    }
                }
            }

            this.Progress = 30;

            // Declared outside the try so the catch and the result steps can reach it. It stays
            // null when a failure happens before it is constructed.
            HttpClient client = null;

            try
            {
                HttpConstruct construct = null;

                if (binder.Provider == Provider.Variable)
                {
                    construct = this.GetHttpConstruct(binder);
                }
                else
                {
                    // The headers below are added to the object returned by Clone, not to the one
                    // returned by GetSession.
                    construct = ((HttpConstruct)this.GetSession(binder.SessionName)).Clone();
                    // The two parts are joined with no separator. For example, BaseUrl "/api" and
                    // Url "/items" give "/api/items".
                    binder.Url = string.Format("{0}{1}", construct.BaseUrl, binder.Url);

                    NameValueCollection newHeader = new NameValueCollection();

                    foreach (Header item in binder.HeadersCollection)
                    {
                        // Names and values are expanded first. NameValueCollection.Add keeps a
                        // repeated name and appends the new value instead of replacing the old
                        // one.
                        newHeader.Add(this.ExpandBelveNexString(item.Name), this.ExpandBelveNexString(item.Value));
                    }

                    construct.Headers.Add(newHeader);
                }

                // Read only after Url has been rewritten with the base URL in the session branch.
                string rUrl = binder.RUrl;

                this.Log(R.ActivityRunningHttpPatch, binder.Type, binder.RData, rUrl);

                // The client is asked to return data or a dataset only when an output target is
                // named.
                if (!string.IsNullOrEmpty(binder.ResultVariable)) construct.ReturnData = true;
                if (!string.IsNullOrEmpty(binder.ResultDataset)) construct.ReturnDataset = true;

                client = new HttpClient(construct);

                // Init must run before HttpPatch. Both run inside ThreadExecution.Execute.
                ThreadExecution.Execute(() =>
                {
                    client.Init();
                    client.HttpPatch(rUrl, binder.RData, binder.Type);
                }, this);

            }
            catch (AmAbortException)
            {
                // Abort and BelveNex errors pass through unchanged; all other errors go to
                // GetException together with any certificate error from the client.
                throw;
            }
            catch (Plugins.BelveNexException)
            {
                throw;
            }
            catch (Exception e)
            {
                ErrorArgs errorMessage = new ErrorArgs();

                // Certificate details are attached only if the client was already constructed.
                if (client != null) errorMessage.CertError = client.CertError;

                GetException(e, errorMessage);
            }

            if (!string.IsNullOrEmpty(binder.ResultVariable))
            {
                // The variable is written only when a client exists to supply ResultData.
                if (client != null) this.UpdateVariable(binder.ResultVariable, client.ResultData);
            }

            if (!string.IsNullOrEmpty(binder.ResultDataset))
            {
                // These column names line up with the order of the CreateRow arguments below:
                // request header, request cookies, data, response header, response cookies, log.
                DataSet dataSet = new DataSet(new string[] { 
                    "RequestHeader", 
                    "RequestCookies", 
                    "Data", 
                    "ResponseHeader", 
                    "ResponseCookies", 
                    "Log" });

                // At most one row is added. With no client, the dataset is still created, with
                // columns but no rows.
                if (client != null) dataSet.Rows.Add(dataSet.CreateRow(client.RequestHeader, client.RequestCookies, client.ResultData, client.ResponseHeader, client.ResponseCookies, client.Log));

                this.Progress = 85;

                this.CreateDataset(binder.ResultDataset, dataSet);
            }
        }
    }
}
