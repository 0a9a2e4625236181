/*
 * Adds the Twitter activity texts to R: progress lines for statuses, follows, timelines, mentions,
 * direct messages, friends, followers and search, and the errors these requests report.
 */
namespace BelveNex.Resources.Plugins.Network
{
    public static partial class R
    {
        public static string ActivityRunningTwitterUpdateStatus = "Posting the status '{0}'.";
        public static string ActivityRunningTwitterFollowUser = "Following {0}.";
        public static string ActivityRunningTwitterStopFollowingUser = "Stopping following {0}.";
        /// <summary>
        /// GetStatus and DeleteStatus take no argument; their ById forms take the status id in {0}.
        /// </summary>
        public static string ActivityRunningTwitterGetStatus = "Getting the newest status.";
        public static string ActivityRunningTwitterGetStatusById = "Getting the status {0}.";
        public static string ActivityRunningTwitterDeleteStatus = "Deleting the newest status.";
        public static string ActivityRunningTwitterDeleteStatusById = "Deleting the status {0}.";
        /// <summary>
        /// Needs two arguments: {0} the timeline kind and {1} where the result goes.
        /// </summary>
        public static string ActivityRunningTwitterGetTimeline = "Getting the {0} timeline into {1}.";
        public static string ActivityRunningTwitterGetMentions = "Getting the mentions into {0}.";
        public static string ActivityRunningTwitterGetDirectMessages = "Getting the {0} direct messages.";
        public static string ActivityRunningTwitterSendDirectMessage = "Sending the direct message '{0}' to {1}.";
        public static string ActivityRunningTwitterGetFriends = "Getting the friends into {0}.";
        public static string ActivityRunningTwitterGetFollowers = "Getting the followers into {0}.";
        public static string ActivityRunningTwitterSearch = "Searching for '{0}'.";
        public static string ActivityStatusEmpty = "The status is empty.";
        /// <summary>
        /// ErrorTwitterFailed has no placeholder, while ErrorTwitterFailed_f appends a reason in
        /// {0}. Only the second carries any inner detail.
        /// </summary>
        public static string ErrorTwitterFailed = "The Twitter request failed.";
        public static string ErrorTwitterFailed_f = "The Twitter request failed: {0}";
        public static string ErrorUnauthorizedAccess = "Twitter refused the access: the access token is not valid.";
        public static string ErrorStatusNotFound_f = "The status '{0}' was not found.";
        public static string ErrorUserNotFound_f = "The user '{0}' was not found.";
        /// <summary>
        /// Needs the timeline type in {0}. Shown unformatted, it keeps the literal '{0}'.
        /// </summary>
        public static string ErrorDeprecatedFound = "The timeline type '{0}' is no longer supported.";
    }
}
