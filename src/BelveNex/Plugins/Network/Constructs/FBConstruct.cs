/*
 * Holds plain settable properties with no logic; Facebookclient reads them on each call, and
 * Analytics writes its figures back into the same instance.
 */
using System.Collections.Generic;
using BelveNex.Plugins.Network.Actions;

namespace BelveNex.Plugins.Network.Constructs
{
    /// <summary>
    /// A Facebook account as the activities use it (also what a session stores), with the fields
    /// of the step that uses it and the figures Analytics reads back.
    /// </summary>
    public class FBConstruct
    {
        public string UserEmail { get; set; }
        public string UserPassword { get; set; }
        public string AppID { get; set; }
        public string AppSecret { get; set; }
        public string PageID { get; set; }
        public bool bAutoExtendToken { get; set; }

        /// <summary>
        /// Only SlimProxyType.Custom makes Facebookclient.Connect route through the proxy fields
        /// below.
        /// </summary>
        public SlimProxyType ProxyType { get; set; }
        public string ProxyServer { get; set; }
        public string ProxyPort { get; set; }
        public bool bUseAuth { get; set; }
        public string ProxyUser { get; set; }
        public string ProxyPassword { get; set; }

        public string Message { get; set; }

        public string Comment { get; set; }
        /// <summary>
        /// UsePhotoAlbum posts to AlbumID; CreatePhotoAlbum first creates an album from AlbumTitle
        /// and Comment; any other value posts to me/photos.
        /// </summary>
        public PhotoTypes PhotoType { get; set; }
        public string AlbumID { get; set; }
        public string AlbumTitle { get; set; }
        public List<string> FileList { get; set; }

        public SearchTypes SearchType { get; set; }
        public string QueryParam { get; set; }
        public string Latitude { get; set; }
        public string Longitude { get; set; }
        public string Distance { get; set; }
        public string PlaceID { get; set; }
        /// <summary>
        /// With SearchTypeUserId, true matches SpecificUser case-insensitively against friends'
        /// names instead of fetching QueryParam as an id.
        /// </summary>
        public bool bUseFriendName { get; set; }
        public string SpecificUser { get; set; }
        public string Since { get; set; }
        public string Until { get; set; }
        public string Limit { get; set; }

        public string Query { get; set; }

        /// <summary>
        /// Comma-separated metric names that filter the Analytics dataset; empty keeps every
        /// metric.
        /// </summary>
        public string Metric { get; set; }
        public string TimePeriod { get; set; }
        public string AnalyticsDataSet { get; set; }
        /// <summary>
        /// Analytics clears these before each call and sets them from each metric's latest value;
        /// Virality is PeopleTalkingAbout*100/WeeklyTotalReach, so 30 and 1200 give "2.5".
        /// </summary>
        public string TotalLikes { get; set; }
        public string FriendsFans { get; set; }
        public string PeopleTalkingAbout { get; set; }
        public string WeeklyTotalReach { get; set; }
        public string EngagedUsers { get; set; }
        public string Virality { get; set; }
    }
}
