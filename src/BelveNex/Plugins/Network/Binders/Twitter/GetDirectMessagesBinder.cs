using System.Collections.Generic;
using BelveNex.Plugins.Network.Actions;

namespace BelveNex.Plugins.Network.Binders.Twitter
{
    /// <summary>
    /// Settings of GetDirectMessages: received or sent messages, the dataset and the parameters.
    /// </summary>
    public class GetDirectMessagesBinder : TwitterControlBinder
    {
        /// <summary>
        /// Received or sent messages.
        /// </summary>
        public DirectMessageType MessageType { get; set; }

        public string Dataset { get; set; }

        /// <summary>
        /// The dataset that receives the result, evaluated; required.
        /// </summary>
        public string RDataset
        {
            get { return RFilter(Dataset, "DATASET"); }
        }

        /// <summary>
        /// The request's name/value parameters, from &lt;Parameter&gt; children.
        /// </summary>
        public List<Parameter> NameValueCollection { get; set; } = new List<Parameter>();
    }
}
