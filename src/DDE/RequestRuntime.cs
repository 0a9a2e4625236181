using System;
using BelveNex.Plugins.Runtime;
using BelveNex.Plugins.Network.Actions;
using BelveNex.Plugins.Types;
using BelveNex.Plugins.Network.Core;
using BelveNex.Plugins.Network.Constructs;
using BelveNex.Plugins.Network.Binders.DDE;
using BelveNex.Plugins.Network.Activities.DDE;

namespace BelveNex.Plugins.Network.Runtime.Activities.DDE
{
    /// <summary>
    /// Runtime for the DDE request step: reads one item from a server application and stores the
    /// reply in a workflow variable.
    /// </summary>
    [ActivityRuntime(Executes = typeof(RequestActivity))]
    public class RequestRuntime : ActivityRuntime
    {
        protected override void ExecuteStep(ExecuteArgs args)
        {
            try
            {
                var Client = new DDEClient();
                var userInput = new DDEConstruct();
                var binder = args.Binder as RequestBinder;

                // The result variable is checked before any DDE traffic, so a bad variable name
                // fails the step without contacting the server.
                if (binder.Result != null)
                    ValidateVariable(binder.Result);

                userInput.Application = binder.RFilter(binder.Application, "Application");
                userInput.Topic = binder.RFilter(binder.Topic, "Topic");
                userInput.Item = binder.RFilter(binder.Item, "Item");
                userInput.Timeout = Convert.ToInt32(binder.RFilter(binder.Timeout, "Timeout"));

                ThreadExecution.Execute(delegate
                {
                    Client.Request(userInput);
                }, this);

                // Runs only after the request returns; the reply is read from the construct that
                // Client.Request was given.
                UpdateVariable(binder.Result, userInput.Result);

            }
            catch (AmAbortException)
            {
                throw;
            }
            catch (BelveNexException)
            {
                throw;
            }
            catch (Exception ex)
            {
                // Other failures become an ActivityException with the request error code, keeping
                // the original as inner exception.
                throw new ActivityException(DDEErrors.DDEFailedRequest, Resources.Plugins.Network.R.ErrorDDEFailed_f, ex);
            }
        }
    }
}
