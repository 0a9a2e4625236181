/*
 * Runs an HTTP POST for a PostActivity. Before any request, a non-empty Data value must name an
 * existing file unless the post type is content. The log message is then chosen by post type and
 * file field. The binder's fields are evaluated into a name-value collection on the construct, and
 * HttpPost runs through ThreadExecution with the URL, data, file field, type and query string.
 * Errors, the result variable and the dataset are handled as in the other HTTP runtimes, and
 * Progress ends at 90.
 */
using System;
using System.Windows;
using System.Collections.Specialized;


using BelveNex.Plugins;
using BelveNex.Plugins.Network.Actions;
using BelveNex.Plugins.Network.Activities.Http;
using BelveNex.Plugins.Network.Constructs;
using BelveNex.Plugins.Network.Http;
using BelveNex.Plugins.Network.Binders.Http;
using BelveNex.Plugins.Network.Data;
using BelveNex.Plugins.Runtime;
using BelveNex.Plugins.Network;
using BelveNex.Resources;
using BelveNex.Resources.Plugins.Network;
using BelveNex.Plugins.Types;


namespace BelveNex.Plugins.Network.Runtime.Activities.Http
{
    /// <summary>
    /// Performs an HTTP POST activity.
    /// </summary>
    [ActivityRuntime(Executes = typeof(PostActivity))]
    public class PostRuntime : HttpRuntime
    {
        /// <summary>
        /// Runtime execution engine - custom for each activity. 
        /// </summary>
        protected override void ExecuteStep(ExecuteArgs args)
        {
            PostBinder binder = args.Binder as PostBinder;

            if (!String.IsNullOrEmpty(binder.Data))
            {
                // For every type other than content, Data is read as a file path, so a missing
                // file ends the activity with ErrorFileNotExist; an empty Data skips the check.
                if ((binder.Type != PostType.content) && !System.IO.File.Exists(binder.Data))
                {
                    throw new ActivityException(HttpError.ErrorFileNotExist, R.ErrorFileNotExist_f, binder.Data);
                }
            }

            // content and any unlisted type share the default message; nameValueFile uses the
            // field-form message, which names only the URL, when FileField is empty.
            switch (binder.Type)
            {
                case PostType.content:
                default:
                    Log(R.ActivityRunningHttpPost, binder.Type, binder.Data, binder.RUrl);
                    break;
                case PostType.nameValueFile:
                    if (String.IsNullOrEmpty(binder.FileField))
                    {
                        Log(R.ActivityRunningHttpPost_Field, binder.RUrl);
                    }
                    else
                    {
                        Log(R.ActivityRunningHttpPost, binder.Type, binder.Data, binder.RUrl);
                    }
                    break;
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

                // A new collection replaces whatever the construct held. Each field's name and
                // value are evaluated before being added, and a repeated name adds a further value
                // under the same key, as NameValueCollection does.
                hc.Fields = new System.Collections.Specialized.NameValueCollection();
                foreach (Field f in binder.FieldsCollection)
                {
                    hc.Fields.Add(this.Evaluate(f.Name), this.Evaluate(f.Value));
                }

                client = new HttpClient(hc);
                client.Init();

                ThreadExecution.Function cfn = delegate()
                {
                    // HttpPost receives binder.Data together with the file field, post type and
                    // query string, and the fields reach it through the construct.
                    client.HttpPost(binder.RUrl, binder.Data, binder.FileField, binder.Type, binder.QueryString);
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
                // ErrorArgs carries a certificate error only when the client was created before
                // the failure.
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

                if (client != null)
                    data.Rows.Add(data.CreateRow(client.RequestHeader, client.RequestCookies, client.ResultData, client.ResponseHeader, client.ResponseCookies, client.Log));

                Progress = 85;
                CreateDataset(binder.ResultDataset, data);
            }

            // Progress is set to 90 whether or not a dataset was created.
            Progress = 90;

        }


    }
}
