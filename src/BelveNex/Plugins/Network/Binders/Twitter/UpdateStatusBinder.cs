namespace BelveNex.Plugins.Network.Binders.Twitter
{
    /// <summary>
    /// Settings of UpdateStatus: the message to post and the dataset for the posted status.
    /// </summary>
    public class UpdateStatusBinder : TwitterControlBinder
    {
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
