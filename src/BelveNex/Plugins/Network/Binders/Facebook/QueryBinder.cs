namespace BelveNex.Plugins.Network.Binders.Facebook
{
    /// <summary>
    /// Settings of Query: the query and the dataset that receives its rows.
    /// </summary>
    public class QueryBinder : FacebookControlBinder
    {
        public string Query { get; set; }
        public string QueryDataset { get; set; }
    }
}
