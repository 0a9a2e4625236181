using BelveNex.Plugins.Network.Actions;

namespace BelveNex.Plugins.Network.Binders.Facebook
{
    /// <summary>
    /// Settings of Search: what to look for, where and when, and the dataset of the results.
    /// </summary>
    public class SearchBinder : FacebookControlBinder
    {
        public SearchTypes SearchType { get; set; }
        public string QueryParam { get; set; }

        /// <summary>Find the user among the friends by name (USEFRIENDNAME), given in SpecificUser.</summary>
        public bool UseFriendName { get; set; }

        public bool bUseFriendName
        {
            get { return UseFriendName; }
        }

        public string SpecificUser { get; set; }
        public string Latitude { get; set; }
        public string Longitude { get; set; }

        /// <summary>Meters around the latitude and longitude.</summary>
        public string Distance { get; set; }

        public string PlaceID { get; set; }
        public string Since { get; set; }
        public string Until { get; set; }
        public string Limit { get; set; }
        public string SearchDataSet { get; set; }
    }
}
