using System.Collections.Generic;
using BelveNex.Plugins.Network.Actions;

namespace BelveNex.Plugins.Network.Constructs
{
    /// <summary>
    /// A dial-up connection or hang-up as the dial-up client takes it.
    /// </summary>
    public class ConNetConstruct
    {
        /// <summary>
        /// Whether the entry or the number is dialled.
        /// </summary>
        public CTNConnTypes ConnType { get; set; }

        /// <summary>
        /// The phonebook entries the step offered.
        /// </summary>
        public List<string> EntryList { get; set; }

        /// <summary>
        /// The phonebook entry.
        /// </summary>
        public string Entry { get; set; }

        /// <summary>
        /// The phone number.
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
        public bool bRedialSet { get; set; }

        /// <summary>
        /// How many times a failed dial is tried again; "0" for none.
        /// </summary>
        public string RedialFreq { get; set; }

        /// <summary>
        /// How long to wait before each redial, in WaitType units.
        /// </summary>
        public string RedialTime { get; set; }

        /// <summary>
        /// The unit of RedialTime.
        /// </summary>
        public Measure WaitType { get; set; }

        /// <summary>
        /// Whether the entry's connection or all connections are hung up.
        /// </summary>
        public DisconnectType DiscType { get; set; }
    }
}
