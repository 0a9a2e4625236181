// Stand-in for the Twitterizer client library: the user, home and mentions timelines, newest
// first, from the stand-in service (TwitterStore).
using System.Linq;
using System.Text.RegularExpressions;

namespace Twitterizer
{
    public static class TwitterTimeline
    {
        /// <summary>The account's own statuses.</summary>
        public static TwitterResponse<TwitterStatusCollection> UserTimeline(OAuthTokens tokens)
        {
            return UserTimeline(tokens, new UserTimelineOptions());
        }

        /// <summary>The statuses of the user the options name, else the account's own; FileNotFound for an unknown user.</summary>
        public static TwitterResponse<TwitterStatusCollection> UserTimeline(OAuthTokens tokens, UserTimelineOptions options)
        {
            return TwitterStore.Call(tokens, (store, me) =>
            {
                UserRecord whose = store.Whose(me, options.UserId, options.ScreenName);
                if (whose == null)
                    return TwitterStore.Answer<TwitterStatusCollection>(RequestResult.FileNotFound, null);
                return store.Timeline(store.Statuses.Where(p => p.UserId == whose.Id), options);
            });
        }

        /// <summary>The statuses of the account and of the users it follows.</summary>
        public static TwitterResponse<TwitterStatusCollection> HomeTimeline(OAuthTokens tokens, TimelineOptions options)
        {
            return TwitterStore.Call(tokens, (store, me) => store.Timeline(store.Statuses.Where(p => p.UserId == me.Id
                || store.Friendships.Any(f => f.FollowerId == me.Id && f.FriendId == p.UserId)), options));
        }

        /// <summary>The statuses that name @screen_name of the account.</summary>
        public static TwitterResponse<TwitterStatusCollection> Mentions(OAuthTokens tokens, TimelineOptions options)
        {
            return TwitterStore.Call(tokens, (store, me) => store.Timeline(store.Statuses.Where(p =>
                Regex.IsMatch(p.Text ?? string.Empty, "@" + Regex.Escape(me.ScreenName ?? string.Empty) + @"\b", RegexOptions.IgnoreCase)), options));
        }
    }
}
