// Stand-in for the Twitterizer client library: the options of its calls. A 0 or -1 number and
// DateTime.MinValue mean "not given".
using System;

namespace Twitterizer
{
    /// <summary>Paging of a list of statuses or messages: newer than SinceStatusId, up to MaxStatusId, Count a page (20 when not given).</summary>
    public class TimelineOptions
    {
        public decimal SinceStatusId { get; set; }

        public decimal MaxStatusId { get; set; }

        public int Count { get; set; }

        public int Page { get; set; }
    }

    /// <summary>A user's timeline: the user named by UserId or ScreenName, else the caller's own.</summary>
    public class UserTimelineOptions : TimelineOptions
    {
        public decimal UserId { get; set; }

        public string ScreenName { get; set; }
    }

    public class DirectMessagesOptions : TimelineOptions
    {
    }

    public class DirectMessagesSentOptions : TimelineOptions
    {
    }

    /// <summary>Whose friends or followers: the user named by UserId or ScreenName, else the caller; Cursor is the position to start at (-1 the first).</summary>
    public class UsersIdsOptions
    {
        public decimal UserId { get; set; }

        public string ScreenName { get; set; }

        public long Cursor { get; set; }
    }

    public class LookupUsersOptions
    {
        public TwitterIdCollection UserIds { get; set; }
    }

    public enum SearchOptionsResultType
    {
        Mixed,
        Recent,
        Popular
    }

    /// <summary>
    /// Search options: statuses newer than since_id, written before until, by authors of the
    /// language lang, at most count (15 when not given). locale, geocode and result_type select
    /// nothing here: the store has no places and no popularity.
    /// </summary>
    public class SearchOptions
    {
        public string lang { get; set; }

        public string locale { get; set; }

        public int count { get; set; }

        public decimal since_id { get; set; }

        public string geocode { get; set; }

        public DateTime until { get; set; }

        public SearchOptionsResultType result_type { get; set; }
    }
}
