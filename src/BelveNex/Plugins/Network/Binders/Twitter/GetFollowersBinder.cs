using System.Collections.Generic;

namespace BelveNex.Plugins.Network.Binders.Twitter
{
    /// <summary>
    /// Settings of GetFollowers: the dataset and the parameters (user_id, screen_name, cursor).
    /// </summary>
    public class GetFollowersBinder : TwitterControlBinder
    {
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
