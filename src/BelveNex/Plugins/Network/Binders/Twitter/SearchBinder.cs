using System.Collections.Generic;

namespace BelveNex.Plugins.Network.Binders.Twitter
{
    /// <summary>
    /// Settings of Search: the query, the dataset and the parameters.
    /// </summary>
    public class SearchBinder : TwitterControlBinder
    {
        public string Query { get; set; }

        /// <summary>
        /// The query evaluated; required.
        /// </summary>
        public string RQuery
        {
            get { return RFilter(Query, "QUERY"); }
        }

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
