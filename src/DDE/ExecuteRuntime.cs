/*
 * Runs a DDE execute command. The Application, Topic, Command and Timeout fields each pass through
 * the binder's RFilter with their field name into a DDEConstruct, and DDEClient.Execute runs
 * inside ThreadExecution.Execute. Abort and BelveNexException errors pass through unchanged.
 */
using System;
using BelveNex.Plugins.Runtime;
using BelveNex.Plugins.Network.Actions;
using BelveNex.Plugins.Types;
using BelveNex.Plugins.Network.Binders.Facebook;
using BelveNex.Plugins.Network.Core;
using BelveNex.Plugins.Network.Constructs;
using BelveNex.Plugins.Network.Binders.DDE;
using BelveNex.Plugins.Network.Activities.DDE;

namespace BelveNex.Plugins.Network.Runtime.Activities.DDE
{
    [ActivityRuntime(Executes = typeof(ExecuteActivity))]
    public class ExecuteRuntime : ActivityRuntime
    {
        protected override void ExecuteStep(ExecuteArgs args)
        {
            try
            {
                var Client = new DDEClient();
                var userInput = new DDEConstruct();
                // If args.Binder is not an ExecuteBinder, the cast yields null and the next line
                // throws, which the last catch wraps as DDEFailedExecute.
                var binder = args.Binder as ExecuteBinder;

                userInput.Application = binder.RFilter(binder.Application, "Application");
                userInput.Topic = binder.RFilter(binder.Topic, "Topic");
                userInput.Command = binder.RFilter(binder.Command, "Command");
                // Convert.ToInt32 turns a null Timeout into 0 rather than failing.
                userInput.Timeout = Convert.ToInt32(binder.RFilter(binder.Timeout, "Timeout"));

                ThreadExecution.Execute(delegate
                {
                    Client.Execute(userInput);
                }, this);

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
                // Any other failure, a bad Timeout or a failed DDE call, fails the step.
                throw new ActivityException(DDEErrors.DDEFailedExecute, Resources.Plugins.Network.R.ErrorDDEFailed_f, ex);
            }
        }
    }
   
}
