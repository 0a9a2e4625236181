/*
 * Runs a send-instant-message activity: logs the message, recipient and service, optionally checks
 * the service port, and fills a MsgConstruct from the SendIMBinder. A ServiceManager for the
 * chosen service type then supplies a MessageClient, which sends the message inside
 * ThreadExecution. The construct is disposed in a finally block whether the send succeeds or
 * fails. Progress moves from 60 to 90 only when the send succeeds.
 */
using System;
using BelveNex.Plugins.Runtime;

using BelveNex.Plugins.Network.Activities.SendIM;
using BelveNex.Plugins.Network.Actions;
using BelveNex.Plugins.Network.Binders.SendIM;
using BelveNex.Plugins.Network.Constructs;
using BelveNex.Plugins.Core;
using BelveNex.Resources.Plugins.Network;


namespace BelveNex.Plugins.Network.Runtime.Activities.SendIM
{
    [ActivityRuntime(Executes = typeof(SendIMActivity))]
    public class SendIMRuntime : ActivityRuntime
    {
		protected override void ExecuteStep(ExecuteArgs args)
        {
            SendIMBinder binder = args.Binder as SendIMBinder;
            Log(R.ActivityRunningSendIMSendingMessage, binder.Message, binder.To, binder.ServiceType);
            Progress = 60; //wizbang magic num
            // The port check runs before the construct is created, so if it throws, the step ends
            // without creating or disposing a construct.
            if (binder.IsCheckPort)
            {
                Utilities.CheckServicePort(binder.ServiceType);
            }

            MsgConstruct userInput = new MsgConstruct();
            try
            {
                userInput.Account = binder.RUsername;
                userInput.Password = binder.Password;
                userInput.To = binder.RTo;
                userInput.Message = binder.Message;
                userInput.Delay = binder.RDelay;
                

                // Every construct field is assigned before the ServiceManager is created with the
                // construct and asked for its client.
                ServiceManager ServManager = new ServiceManager(binder.ServiceType, userInput);
                MessageClient msgClient = ServManager.GetClient();

                // Aborts and the product's own errors pass through as they are; any other send
                // failure is wrapped as SendMsgError carrying the original message.
                try
                {
                    ThreadExecution.Execute(() =>
                    {
                        msgClient.SendMessage();
                    }, this);
                }
                catch (BelveNexException)
                {
                    throw;
                }
                catch (Exception ex)
                {
                    throw new ActivityException(SendIMError.SendMsgError, R.ErrorSendIMSendMessageError, ex.Message);
                }
            }
            finally
            {
                if (userInput != null)
                    userInput.Dispose();
            }
            Progress = 90; //wizbang
        }
    }
}
