using System;
using System.Globalization;
using System.Threading;
using BelveNex.Plugins.Network.Actions;
using BelveNex.Plugins.Network.Constructs;
using BelveNex.Plugins.Runtime;
using BelveNex.Resources.Plugins.Network;
using BelveNex.Stubs.Windows;

namespace BelveNex.Plugins.Network.Core
{
    /// <summary>
    /// A dial-up client over the remote access service: dials a phonebook entry or a number, and
    /// hangs up open connections. It logs to the step that runs it.
    /// </summary>
    public class ConnNetClient
    {
        /// <summary>
        /// Dials the entry or the number; a failed dial is tried again RedialFreq times, after
        /// RedialTime in WaitType units. Each failure is logged, and the last one throws.
        /// </summary>
        public void Connect(ConNetConstruct input, ActivityRuntime runtime)
        {
            string entry = input.ConnType == CTNConnTypes.Entry ? input.Entry : null;
            string number = input.ConnType == CTNConnTypes.Number ? input.Number : null;
            string name = entry ?? number;
            int redials = int.Parse(input.RedialFreq, CultureInfo.InvariantCulture);
            for (int attempt = 0; ; attempt++)
            {
                runtime.Log(R.ActivityDialing_f, name);
                IntPtr connection;
                int code = Ras.RasDial(entry, number, input.UserName, input.Password, out connection);
                if (code == 0)
                {
                    runtime.Log(R.ActivityConnected_f, name);
                    return;
                }
                string error = string.Format(R.ErrorDialFailed_f, name, code, Ras.RasGetErrorString(code));
                runtime.Log(error);
                if (attempt >= redials)
                    throw new InvalidOperationException(error);
                Thread.Sleep(RedialWait(input));
            }
        }

        /// <summary>
        /// Hangs up the entry's connections, or all open connections.
        /// </summary>
        public void Disconnect(ConNetConstruct input, ActivityRuntime runtime)
        {
            bool any = false;
            foreach (RasConnection connection in Ras.RasEnumConnections())
            {
                if (input.DiscType != DisconnectType.All
                    && !string.Equals(connection.EntryName, input.Entry, StringComparison.OrdinalIgnoreCase))
                    continue;
                int code = Ras.RasHangUp(connection.Handle);
                if (code != 0)
                {
                    throw new InvalidOperationException(string.Format(R.ErrorHangUpFailed_f,
                        connection.EntryName, code, Ras.RasGetErrorString(code)));
                }
                runtime.Log(R.ActivityHungUp_f, connection.EntryName);
                any = true;
            }
            if (!any)
                runtime.Log(R.ActivityNoConnection);
        }

        private static TimeSpan RedialWait(ConNetConstruct input)
        {
            double wait = double.Parse(input.RedialTime, CultureInfo.InvariantCulture);
            switch (input.WaitType)
            {
                case Measure.Milliseconds:
                    return TimeSpan.FromMilliseconds(wait);
                case Measure.Minutes:
                    return TimeSpan.FromMinutes(wait);
                case Measure.Hours:
                    return TimeSpan.FromHours(wait);
                default:
                    return TimeSpan.FromSeconds(wait);
            }
        }
    }
}
