/*
 * Runs a disconnect activity: copies the disconnect type and entry from the DisconnectBinder into
 * a ConNetConstruct and has a ConnNetClient disconnect, passing this runtime along. Unlike
 * connect, the call is made directly rather than through ThreadExecution, every exception is
 * rethrown, and Progress is not changed.
 */
using System.Runtime;

using BelveNex.Plugins.Runtime;
using BelveNex.Plugins.Core;
using BelveNex.Plugins.Network.Activities.Network;
using BelveNex.Plugins.Network.Actions;
using BelveNex.Plugins.Network.Binders.Network;
using BelveNex.Plugins.Network.Core;
using BelveNex.Plugins.Network.Constructs;


namespace BelveNex.Plugins.Network.Runtime.Activities.Network
{
    [ActivityRuntime(Executes = typeof(DisconnectActivity))]

    public class DisconnectRuntime : ActivityRuntime
    {
        protected override void ExecuteStep(ExecuteArgs args)
        {
            ConnNetClient Client = new ConnNetClient();
            ConNetConstruct userInput = new ConNetConstruct();
            //create a settings object using the binder.
            DisconnectBinder settings = args.Binder as DisconnectBinder;
            NullCheck(settings);

            userInput.DiscType = settings.DiscType;
            userInput.Entry = settings.Entry;

            try
            {
                Client.Disconnect(userInput, this);
            }
            catch (AmAbortException)
            { throw; }
            catch (BelveNexException)
            { throw; }
            catch
            {
                throw;
            }
        }

        private void NullCheck(DisconnectBinder binder)
        {

            // Entry is required only when the disconnect targets a named entry; other disconnect
            // types skip the check.
            if (binder.DiscType == DisconnectType.Entry)
                binder.RFilter(binder.Entry, "Entry");
        }
    }
}
