// Stand-in for the Twitterizer client library: following and unfollowing users, and the ID
// lists of friends and followers, on the stand-in service (TwitterStore).
using System;
using System.Linq;

namespace Twitterizer
{
    public static class TwitterFriendship
    {
        /// <summary>Follows the user (screen name or ID) and answers it; FileNotFound for an unknown user.</summary>
        public static TwitterResponse<TwitterUser> Create(OAuthTokens tokens, string user)
        {
            return Change(tokens, user, (store, me, friend) =>
            {
                if (!store.Friendships.Any(f => f.FollowerId == me.Id && f.FriendId == friend.Id))
                    store.Friendships.Add(new FollowRecord { FollowerId = me.Id, FriendId = friend.Id });
            });
        }

        /// <summary>Stops following the user and answers it; FileNotFound for an unknown user.</summary>
        public static TwitterResponse<TwitterUser> Delete(OAuthTokens tokens, string user)
        {
            return Change(tokens, user, (store, me, friend) => store.Friendships.RemoveAll(f => f.FollowerId == me.Id && f.FriendId == friend.Id));
        }

        /// <summary>The IDs of the users whom the named user (else the account) follows.</summary>
        public static TwitterResponse<TwitterIdCollection> FriendsIds(OAuthTokens tokens, UsersIdsOptions options)
        {
            return Ids(tokens, options, true);
        }

        /// <summary>The IDs of the followers of the named user (else of the account).</summary>
        public static TwitterResponse<TwitterIdCollection> FollowersIds(OAuthTokens tokens, UsersIdsOptions options)
        {
            return Ids(tokens, options, false);
        }

        private static TwitterResponse<TwitterUser> Change(OAuthTokens tokens, string user, Action<TwitterStore, UserRecord, UserRecord> change)
        {
            return TwitterStore.Call(tokens, (store, me) =>
            {
                UserRecord friend = store.Find(user);
                if (friend == null)
                    return TwitterStore.Answer<TwitterUser>(RequestResult.FileNotFound, null);
                change(store, me, friend);
                store.Save();
                return TwitterStore.Answer(RequestResult.Success, store.ToUser(friend, true));
            });
        }

        private static TwitterResponse<TwitterIdCollection> Ids(OAuthTokens tokens, UsersIdsOptions options, bool friends)
        {
            return TwitterStore.Call(tokens, (store, me) =>
            {
                UserRecord whose = store.Whose(me, options.UserId, options.ScreenName);
                if (whose == null)
                    return TwitterStore.Answer<TwitterIdCollection>(RequestResult.FileNotFound, null);
                return TwitterStore.Answer(RequestResult.Success, new TwitterIdCollection(store.Friendships
                    .Where(f => (friends ? f.FollowerId : f.FriendId) == whose.Id)
                    .Select(f => (decimal)(friends ? f.FriendId : f.FollowerId))
                    .Skip(options.Cursor > 0 ? (int)options.Cursor : 0)));
            });
        }
    }
}
