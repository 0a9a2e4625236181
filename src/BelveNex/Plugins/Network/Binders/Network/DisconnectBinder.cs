using BelveNex.Plugins.Network.Actions;
using BelveNex.Plugins.Runtime;

namespace BelveNex.Plugins.Network.Binders.Network
{
    /// <summary>
    /// The settings of the dial-up disconnect step.
    /// </summary>
    public class DisconnectBinder : ActivityBinder
    {
        /// <summary>
        /// Whether one entry's connection or all connections are hung up.
        /// </summary>
        public DisconnectType DiscType { get; set; }

        /// <summary>
        /// The phonebook entry whose connection is hung up.
        /// </summary>
        public string Entry { get; set; }
    }
}
