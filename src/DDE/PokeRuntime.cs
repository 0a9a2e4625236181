using System;
using BelveNex.Plugins.Runtime;
using BelveNex.Plugins.Network.Actions;
using BelveNex.Plugins.Types;
using BelveNex.Plugins.Network.Core;
using BelveNex.Plugins.Network.Constructs;
using BelveNex.Plugins.Network.Activities.DDE;
using BelveNex.Plugins.Network.Binders.DDE;

namespace BelveNex.Plugins.Network.Runtime.Activities.DDE
{
    /// <summary>
    /// Runtime for the DDE poke step: sends one data value to a named item on a server application
    /// and topic.
    /// </summary>
    [ActivityRuntime(Executes = typeof(PokeActivity))]
    public class PokeRuntime : ActivityRuntime
    {
        protected override void ExecuteStep(ExecuteArgs args)
        {
            try
            {
                var Client = new DDEClient();
                var userInput = new DDEConstruct();
                var binder = args.Binder as PokeBinder;
                userInput.Application = binder.RFilter(binder.Application, "Application");
                userInput.Topic = binder.RFilter(binder.Topic, "Topic");
                userInput.Data = binder.RFilter(binder.Data, "Data");
                userInput.Item = binder.RFilter(binder.Item, "Item");
                userInput.Timeout = Convert.ToInt32(binder.RFilter(binder.Timeout, "Timeout"));

                // The poke runs through ThreadExecution with this runtime passed in, not directly
                // on the step's thread.
                ThreadExecution.Execute(delegate
                {
                    Client.Poke(userInput);
                }, this);
            }
            catch (AmAbortException)
            {
                // Abort and product exceptions pass through as they are; only other exceptions are
                // wrapped below.
                throw;
            }
            catch (BelveNexException)
            {
                throw;
            }
            catch (Exception ex)
            {
                // Any other failure, including a bad Timeout conversion, becomes an
                // ActivityException with the poke error code and the original as inner exception.
                throw new ActivityException(DDEErrors.DDEFailedPoke, Resources.Plugins.Network.R.ErrorDDEFailed_f, ex);
            }
        }
    }
}
