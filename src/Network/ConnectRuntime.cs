/*
 * Runs a connect activity: copies the ConnectBinder's settings into a ConNetConstruct, checks the
 * fields that the chosen connection type requires, then has a ConnNetClient dial with that
 * construct, passing this runtime along, inside ThreadExecution. Progress is set to 30 before the
 * dial and 90 after it returns, so a thrown error leaves it at 30.
 */
using System;
using BelveNex.Plugins.Runtime;
using BelveNex.Plugins.Network.Activities.Network;
using BelveNex.Plugins.Network.Actions;
using BelveNex.Plugins.Network.Binders.Network;
using BelveNex.Plugins.Core;
using BelveNex.Plugins.Network.Core;
using BelveNex.Plugins.Network.Constructs;

namespace BelveNex.Plugins.Network.Runtime.Activities.Network
{
    [ActivityRuntime(Executes = typeof(ConnectActivity))]
    public class ConnectRuntime : ActivityRuntime
    {

        protected override void ExecuteStep(ExecuteArgs args)
        {
            ConnNetClient Client = new ConnNetClient();
            ConNetConstruct userInput = new ConNetConstruct();
            //create a settings object using the binder.
            ConnectBinder settings = args.Binder as ConnectBinder;
            NullCheck(settings);

            userInput.ConnType = settings.ConnType;
            userInput.EntryList = settings.Entries;

            userInput.bRedialSet = settings.bRedialSetting;
            userInput.WaitType = settings.WaitType;
            userInput.Entry = settings.Entry;

            userInput.Number = settings.Number;
            userInput.UserName = settings.UserName;
            userInput.Password = settings.Password;

            // When redial is off, RedialTime is not copied and RedialFreq is set to the string
            // "0". When redial is on, both values come from the binder.
            if (settings.bRedialSetting)
            {
                userInput.RedialFreq = settings.RedialFreq;
                userInput.RedialTime = settings.RedialTime;
            }
            else
                userInput.RedialFreq = "0";

            Progress = 30;

            // Every exception is rethrown, so a failed dial ends the step with an error.
            try
            {
                // Connect runs inside ThreadExecution.Execute together with this runtime. Any
                // exception it raises reaches the catch blocks below.
                ThreadExecution.Execute(() =>
                {
                    Client.Connect(userInput, this);

                }, this);


            }
            catch (AmAbortException)
            { throw; }
            catch (BelveNexException)
            { throw; }
            catch (Exception)
            {
                throw;
            }

            Progress = 90;
        }

        private void NullCheck(ConnectBinder binder)
        {
            // Which field is required depends on ConnType: a Number connection checks Number, and
            // any other type checks Entry. Redial frequency and time are checked only when redial
            // is on.
            if (binder.ConnType == CTNConnTypes.Number)
                binder.RFilter(binder.Number, "Number");
            else
                binder.RFilter(binder.Entry, "Entry");

            if (binder.bRedialSetting)
            {
                binder.RFilter(binder.RedialFreq, "Redial");
                binder.RFilter(binder.RedialTime, "RedialTime");
            }
        }
    }
}
