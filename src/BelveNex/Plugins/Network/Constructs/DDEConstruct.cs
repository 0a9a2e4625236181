namespace BelveNex.Plugins.Network.Constructs
{
    /// <summary>
    /// One DDE transaction as the DDE client takes it; a request's reply comes back in Result.
    /// </summary>
    public class DDEConstruct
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
        /// The item read or set.
        /// </summary>
        public string Item { get; set; }

        /// <summary>
        /// The value a poke sends.
        /// </summary>
        public string Data { get; set; }

        /// <summary>
        /// The command an execute sends.
        /// </summary>
        public string Command { get; set; }

        /// <summary>
        /// Seconds to wait for the server's answer.
        /// </summary>
        public int Timeout { get; set; }

        /// <summary>
        /// The value a request received.
        /// </summary>
        public string Result { get; set; }
    }
}
