using System.Collections.Generic;
using BelveNex.Plugins.Network.Actions;

namespace BelveNex.Plugins.Network.Binders.Twitter
{
    /// <summary>
    /// Settings of GetTimeline: the timeline type, the dataset and the parameters.
    /// </summary>
    public class GetTimelineBinder : TwitterControlBinder
    {
        /// <summary>
        /// The timeline to read.
        /// </summary>
        public TimelineType Type { get; set; }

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
