namespace BelveNex.Plugins.Network.Binders.Facebook
{
    /// <summary>
    /// Settings of Analytics: the metric and period (graph insight names, e.g. page_fans and
    /// week), the variables that receive the page's figures, and the dataset of the metric.
    /// </summary>
    public class AnalyticsBinder : FacebookControlBinder
    {
        public string Metric { get; set; }
        public string TimePeriod { get; set; }
        public string AnalyticsDataSet { get; set; }
        public string TotalLikesVar { get; set; }
        public string FriendsFansVar { get; set; }
        public string PeopleTalkingAboutVar { get; set; }
        public string WeeklyTotalReachVar { get; set; }
        public string EngagedUsersVar { get; set; }
        public string ViralityVar { get; set; }
    }
}
