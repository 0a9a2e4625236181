// Stand-in for the Twitterizer client library: a user, and looking users up by ID on the
// stand-in service (TwitterStore).
using System.Linq;

namespace Twitterizer
{
    public class TwitterUser
    {
        public decimal Id { get; set; }

        public string Name { get; set; }

        public string ScreenName { get; set; }

        public TwitterStatus Status { get; set; }

        public string Description { get; set; }

        public int NumberOfFriends { get; set; }

        public int NumberOfFollowers { get; set; }

        public int NumberOfStatuses { get; set; }

        public int NumberOfFavorites { get; set; }

        public string Location { get; set; }

        public bool IsProtected { get; set; }

        public bool IsGeoEnabled { get; set; }

        public bool? DoesReceiveNotifications { get; set; }

        public string Language { get; set; }

        public string TimeZone { get; set; }

        public string Website { get; set; }

        public string ProfileImageLocation { get; set; }

        /// <summary>The users with the IDs, each with its newest status; unknown IDs are left out; over 100 IDs is a bad request.</summary>
        public static TwitterResponse<TwitterUserCollection> Lookup(OAuthTokens tokens, LookupUsersOptions options)
        {
            return TwitterStore.Call(tokens, (store, me) => TwitterStore.Answer(options.UserIds.Count > 100 ? RequestResult.BadRequest : RequestResult.Success,
                TwitterStore.Fill<TwitterUserCollection, TwitterUser>(options.UserIds.Select(store.Find).Where(u => u != null).Select(u => store.ToUser(u, true)))));
        }
    }
}
