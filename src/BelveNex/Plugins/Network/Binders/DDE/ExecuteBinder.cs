using BelveNex.Plugins.Runtime;

namespace BelveNex.Plugins.Network.Binders.DDE
{
    /// <summary>
    /// The settings of the DDE execute step.
    /// </summary>
    public class ExecuteBinder : ActivityBinder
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
        /// The command sent to the server.
        /// </summary>
        public string Command { get; set; }

        /// <summary>
        /// Seconds to wait for the server's answer.
        /// </summary>
        public string Timeout { get; set; }
    }
}
