namespace BelveNex.Plugins.Network.Binders.Twitter
{
    /// <summary>
    /// Settings of GetStatus: the status ID (empty for the newest of the user's own), the variable for its text and the dataset for its row.
    /// </summary>
    public class GetStatusBinder : TwitterControlBinder
    {
        /// <summary>
        /// The status ID; empty for the newest status of the user.
        /// </summary>
        public string Id { get; set; }

        public string Variable { get; set; }

        /// <summary>
        /// The variable that receives the text, evaluated; required.
        /// </summary>
        public string RVariable
        {
            get { return RFilter(Variable, "VARIABLE"); }
        }

        /// <summary>
        /// The dataset that receives the result; optional.
        /// </summary>
        public string Dataset { get; set; }
    }
}
