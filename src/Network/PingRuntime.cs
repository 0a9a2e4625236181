/*
 * Runs a ping activity: reads the host, timeout and time unit from the activity parameters,
 * converts the timeout to milliseconds, and sends one ICMP echo with a 32-byte payload and
 * DontFragment set. On success it writes the round-trip time and the replying address into
 * optional result variables. The send runs inside ThreadExecution. Abort and product exceptions
 * pass through; other exceptions become MachineConError or InvalidHostName. A null reply or a
 * non-Success status also throws MachineConError.
 */
using System;
using System.Text;
using BelveNex.Plugins.Runtime;
using BelveNex.Plugins.Core;
using BelveNex.Plugins.Network.Activities.Network;
using BelveNex.Plugins.Network.Binders.Network;
using BelveNex.Plugins.Network.Actions;
using BelveNex.Resources.Plugins.Network;
using System.Net.NetworkInformation;

namespace BelveNex.Plugins.Network.Runtime.Activities.Network
{
    [ActivityRuntime(Executes = typeof(PingActivity))]
    public class PingRuntime : ActivityRuntime
    {		
        protected override void ExecuteStep(ExecuteArgs args)
        {
            AmlParam param = args.Parameters;
            string Hostname = param.GetString("HOST");
            int timeoutValue = param.GetInt("TIMEOUT", 10);
            Measure dataType;
            // MEASURE defaults to Seconds when it is absent. Any unit other than Seconds, Minutes
            // or Hours leaves the timeout unscaled, so it is used as milliseconds.
            if (param.Has("MEASURE")) dataType = param.GetEnum<Measure>("MEASURE", Measure.Seconds);
            else dataType = Measure.Seconds;
            timeoutValue = 10;

            // The timeout used comes from TIMEOUT when that parameter is present, and is 10
            // otherwise. For example, TIMEOUT 2 with Minutes gives 2 * 1000 * 60 = 120000 ms.
            if (param.Has("TIMEOUT")) timeoutValue = param.GetInt("TIMEOUT", 10);
            if (dataType == Measure.Seconds)
            {
                timeoutValue = timeoutValue * 1000;
            }
            else if (dataType == Measure.Minutes)
            {
                timeoutValue = timeoutValue * 1000 * 60;
            }
            else if (dataType == Measure.Hours)
            {
                // For example, TIMEOUT 1 with Hours gives 1 * 1000 * 60 * 60 = 3600000 ms.
                timeoutValue = timeoutValue * 1000 * 60 * 60;
            }

            // When a variable name returned here is null or empty, the matching result is not
            // written back below.
            string outPingms = GetVariable(param, "RESULTVARIABLE", false);

            string outIPResponse = GetVariable(param, "IPADDRESSVARIABLE", false);

            Log(R.ActivityRunningPing, Hostname);

            PingReply pingReply = null;

            // Set options for transmission:
            // the data packet cannot be fragmented.
            PingOptions options = new PingOptions();
            options.DontFragment = true;

            // Create a buffer of 32 bytes of data to be transmitted.
            byte[] buffer = System.Text.Encoding.ASCII.GetBytes(
                "aaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaa");

            try
            {
                // The lambda assigns pingReply. If Send never returns a reply, pingReply stays
                // null, and that is checked after the try.
                ThreadExecution.Execute(() =>
                {
                    using (Ping pingSender = new Ping())
                    {
                        pingReply = pingSender.Send(Hostname, timeoutValue, buffer, options);
                    }

                }, this);

            }
            catch (AmAbortException)
            { throw; }
            catch (BelveNexException)
            { throw; }
            catch (Exception ex)
            {
                // If the inner message equals the text of PingError.InvalidHostName, ignoring
                // case, the error becomes InvalidHostName. Any other non-empty inner message
                // becomes MachineConError carrying that message. An exception with no inner
                // exception becomes MachineConError with its own message.
                if (ex.InnerException != null)
                {
                    if (!string.IsNullOrEmpty(ex.InnerException.Message))
                    {
                        if (ex.InnerException.Message.Equals(PingError.InvalidHostName.ToString(),
                            StringComparison.InvariantCultureIgnoreCase))
                        {
                            throw new ActivityException(PingError.InvalidHostName,
                                R.ErrorPingInvalidHostNameIP, ex.InnerException.Message);
                        }

                        throw new ActivityException(PingError.MachineConError,
                                R.ErrorPingMachineError_f, ex.InnerException.Message);
                    }
                }
                else
                {
                    throw new ActivityException(PingError.MachineConError,
                                R.ErrorPingMachineError_f, ex.Message);
                }
            }

            if (pingReply == null)
            {
                throw new ActivityException(PingError.MachineConError,
                            R.ErrorPingMachineError_f, PingError.MachineConError);
            }

            // RoundtripTime, in milliseconds, and the reply Address are each written as their
            // string form, and only into variables that were named.
            if (pingReply.Status == IPStatus.Success)
            {
                if (outPingms != null && outPingms != string.Empty)
                {
                    UpdateVariable(outPingms, pingReply.RoundtripTime.ToString());
                }

                if (outIPResponse != null && outIPResponse != string.Empty)
                {
                    UpdateVariable(outIPResponse, pingReply.Address.ToString());
                }
            }
            else
            {
                throw new ActivityException(PingError.MachineConError, R.ErrorPingMachineError_f, PingError.MachineConError);
            }

            Progress = 90;
        }
    }
}
