namespace BelveNex.Plugins.Network.Actions
{
    /// <summary>
    /// What a Facebook search looks for; the parameter is the graph's object type.
    /// </summary>
    public enum SearchTypes
    {
        [Parameter("user")]
        SearchTypeUserId,
        [Parameter("user")]
        SearchTypeUserLocation,
        [Parameter("user")]
        SearchTypeUserHometown,
        [Parameter("page")]
        SearchTypePage,
        [Parameter("place")]
        SearchTypePlace,
        [Parameter("checkin")]
        SearchTypeCheckin,
        [Parameter("school")]
        SearchTypeSchool,
        [Parameter("playlist")]
        SearchTypePlaylist,
        [Parameter("adaccount")]
        SearchTypeAdAccount
    }
}
