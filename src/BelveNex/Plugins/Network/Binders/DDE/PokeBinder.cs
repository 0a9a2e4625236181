using BelveNex.Plugins.Runtime;

namespace BelveNex.Plugins.Network.Binders.DDE
{
    /// <summary>
    /// The settings of the DDE poke step.
    /// </summary>
    public class PokeBinder : ActivityBinder
    {
        /// <summary>
        /// The server's application (service) name.
        /// </summary>
        public string Application { get; set; }

        /// <summary>
        /// The topic of the conversation.
        /// </summary>
        public string Topic { get; set; }

        /// <summary>
        /// The item to set.
        /// </summary>
        public string Item { get; set; }

        /// <summary>
        /// The value sent to the item.
        /// </summary>
        public string Data { get; set; }

        /// <summary>
        /// Seconds to wait for the server's answer.
        /// </summary>
        public string Timeout { get; set; }
    }
}
