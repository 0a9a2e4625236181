namespace BelveNex.Plugins.Network.Binders.Twitter
{
    /// <summary>
    /// Settings of SendDirectMessage: the recipient, the message and the dataset for the sent message.
    /// </summary>
    public class SendDirectMessageBinder : TwitterControlBinder
    {
        public string User { get; set; }

        /// <summary>
        /// The recipient evaluated; required.
        /// </summary>
        public string RUser
        {
            get { return RFilter(User, "USER"); }
        }

        public string Message { get; set; }

        /// <summary>
        /// The message evaluated; required.
        /// </summary>
        public string RMessage
        {
            get { return RFilter(Message, "MESSAGE"); }
        }

        /// <summary>
        /// The dataset that receives the result; optional.
        /// </summary>
        public string Dataset { get; set; }
    }
}
