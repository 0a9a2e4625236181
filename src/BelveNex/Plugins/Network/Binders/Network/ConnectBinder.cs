using System.Collections.Generic;
using BelveNex.Plugins.Network.Actions;
using BelveNex.Plugins.Runtime;

namespace BelveNex.Plugins.Network.Binders.Network
{
    /// <summary>
    /// The settings of the dial-up connect step.
    /// </summary>
    public class ConnectBinder : ActivityBinder
    {
        /// <summary>
        /// Whether a phonebook entry or a number is dialled.
        /// </summary>
        public CTNConnTypes ConnType { get; set; }

        /// <summary>
        /// The phonebook entries offered for Entry.
        /// </summary>
        public List<string> Entries { get; set; }

        /// <summary>
        /// The phonebook entry to dial.
        /// </summary>
        public string Entry { get; set; }

        /// <summary>
        /// The phone number to dial.
        /// </summary>
        public string Number { get; set; }

        /// <summary>
        /// The user name to log on with.
        /// </summary>
        public string UserName { get; set; }

        /// <summary>
        /// The password to log on with.
        /// </summary>
        public string Password { get; set; }

        /// <summary>
        /// Whether a failed dial is tried again.
        /// </summary>
        public bool bRedialSetting { get; set; }

        /// <summary>
        /// How many times a failed dial is tried again.
        /// </summary>
        public string RedialFreq { get; set; }

        /// <summary>
        /// How long to wait before each redial, in WaitType units.
        /// </summary>
        public string RedialTime { get; set; }

        /// <summary>
        /// The unit of RedialTime.
        /// </summary>
        public Measure WaitType { get; set; } = Measure.Seconds;
    }
}
