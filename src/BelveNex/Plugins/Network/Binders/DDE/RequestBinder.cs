using BelveNex.Plugins.Runtime;

namespace BelveNex.Plugins.Network.Binders.DDE
{
    /// <summary>
    /// The settings of the DDE request step.
    /// </summary>
    public class RequestBinder : ActivityBinder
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
        /// The item to read.
        /// </summary>
        public string Item { get; set; }

        /// <summary>
        /// Seconds to wait for the server's answer.
        /// </summary>
        public string Timeout { get; set; }

        /// <summary>
        /// The variable that receives the item's value.
        /// </summary>
        public string Result { get; set; }
    }
}
