// Stand-in for the Twitter service behind the Twitterizer library: its accounts, statuses,
// friendships and direct messages, kept as JSON in STUBS_DATA/twitter/store.json.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web.Script.Serialization;
using BelveNex.Stubs;

namespace Twitterizer
{
    /// <summary>An account; a call's tokens find it by AccessToken.</summary>
    internal class UserRecord
    {
        public long Id { get; set; }

        public string ScreenName { get; set; }

        public string Name { get; set; }

        public string AccessToken { get; set; }

        public string Description { get; set; }

        public string Location { get; set; }

        public string Language { get; set; }

        public string TimeZone { get; set; }

        public string Website { get; set; }
    }

    /// <summary>A status (RecipientId 0) or a direct message, written by the account UserId.</summary>
    internal class PostRecord
    {
        public long Id { get; set; }

        public long UserId { get; set; }

        public long RecipientId { get; set; }

        public string Text { get; set; }

        public DateTime Created { get; set; }
    }

    /// <summary>The account FollowerId follows the account FriendId.</summary>
    internal class FollowRecord
    {
        public long FollowerId { get; set; }

        public long FriendId { get; set; }
    }

    /// <summary>The service's state, read for each call and written after each change.</summary>
    internal class TwitterStore
    {
        public List<UserRecord> Users { get; set; } = new List<UserRecord>();

        public List<PostRecord> Statuses { get; set; } = new List<PostRecord>();

        public List<FollowRecord> Friendships { get; set; } = new List<FollowRecord>();

        public List<PostRecord> DirectMessages { get; set; } = new List<PostRecord>();

        private static string FilePath
        {
            get { return Path.Combine(StubsData.Folder("twitter"), "store.json"); }
        }

        /// <summary>Runs a call as the account the tokens name; an unknown token answers Unauthorized.</summary>
        internal static TwitterResponse<T> Call<T>(OAuthTokens tokens, Func<TwitterStore, UserRecord, TwitterResponse<T>> call)
        {
            TwitterStore store = File.Exists(FilePath)
                ? new JavaScriptSerializer().Deserialize<TwitterStore>(File.ReadAllText(FilePath))
                : new TwitterStore();
            UserRecord me = store.Users.FirstOrDefault(u => !string.IsNullOrEmpty(u.AccessToken) && u.AccessToken == tokens.AccessToken);
            return me == null ? Answer(RequestResult.Unauthorized, default(T)) : call(store, me);
        }

        /// <summary>A call's answer; a failed call answers no object, as the service's client does.</summary>
        internal static TwitterResponse<T> Answer<T>(RequestResult result, T value)
        {
            return new TwitterResponse<T> { Result = result, ResponseObject = result == RequestResult.Success ? value : default(T) };
        }

        internal static TCollection Fill<TCollection, T>(IEnumerable<T> items) where TCollection : List<T>, new()
        {
            TCollection collection = new TCollection();
            collection.AddRange(items);
            return collection;
        }

        /// <summary>Newest first: newer than SinceStatusId, up to MaxStatusId, the Page-th page of Count.</summary>
        internal static IEnumerable<PostRecord> Page(IEnumerable<PostRecord> posts, TimelineOptions options)
        {
            int size = options.Count > 0 ? options.Count : 20;
            return posts.Where(p => p.Id > options.SinceStatusId && (options.MaxStatusId <= 0 || p.Id <= options.MaxStatusId))
                .OrderByDescending(p => p.Id)
                .Skip((Math.Max(options.Page, 1) - 1) * size)
                .Take(size);
        }

        internal void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            File.WriteAllText(FilePath, new JavaScriptSerializer().Serialize(this));
        }

        /// <summary>The new post, with the next ID of its list.</summary>
        internal PostRecord Add(List<PostRecord> posts, long userId, long recipientId, string text)
        {
            PostRecord post = new PostRecord { Id = posts.Count == 0 ? 1 : posts.Max(p => p.Id) + 1, UserId = userId, RecipientId = recipientId, Text = text, Created = DateTime.UtcNow };
            posts.Add(post);
            Save();
            return post;
        }

        /// <summary>The account by screen name (an @ before it allowed) or by ID; null when there is none.</summary>
        internal UserRecord Find(string user)
        {
            string name = (user ?? string.Empty).TrimStart('@');
            return Users.FirstOrDefault(u => string.Equals(u.ScreenName, name, StringComparison.OrdinalIgnoreCase) || u.Id.ToString() == name);
        }

        internal UserRecord Find(decimal id)
        {
            return Users.FirstOrDefault(u => u.Id == id);
        }

        /// <summary>The account named by ID or screen name, else the caller; null for an unknown one.</summary>
        internal UserRecord Whose(UserRecord me, decimal userId, string screenName)
        {
            if (userId > 0)
                return Find(userId);
            return string.IsNullOrEmpty(screenName) ? me : Find(screenName);
        }

        internal TwitterResponse<TwitterStatusCollection> Timeline(IEnumerable<PostRecord> posts, TimelineOptions options)
        {
            return Answer(RequestResult.Success, Fill<TwitterStatusCollection, TwitterStatus>(Page(posts, options).Select(ToStatus)));
        }

        internal TwitterResponse<TwitterStatus> Answer(PostRecord post)
        {
            return post == null ? Answer<TwitterStatus>(RequestResult.FileNotFound, null) : Answer(RequestResult.Success, ToStatus(post));
        }

        internal TwitterStatus ToStatus(PostRecord post)
        {
            return new TwitterStatus { Id = post.Id, Text = post.Text, CreatedDate = post.Created, IsFavorited = false, IsTruncated = false, User = ToUser(Find(post.UserId), false) };
        }

        /// <summary>The account as the service shows it, counts from the store; with its newest status when asked.</summary>
        internal TwitterUser ToUser(UserRecord user, bool withStatus)
        {
            PostRecord newest = Statuses.Where(p => p.UserId == user.Id).OrderByDescending(p => p.Id).FirstOrDefault();
            return new TwitterUser
            {
                Id = user.Id,
                ScreenName = user.ScreenName,
                Name = user.Name,
                Description = user.Description,
                Location = user.Location,
                Language = user.Language,
                TimeZone = user.TimeZone,
                Website = user.Website,
                NumberOfFriends = Friendships.Count(f => f.FollowerId == user.Id),
                NumberOfFollowers = Friendships.Count(f => f.FriendId == user.Id),
                NumberOfStatuses = Statuses.Count(p => p.UserId == user.Id),
                Status = withStatus && newest != null ? ToStatus(newest) : null
            };
        }

        internal TwitterDirectMessage ToMessage(PostRecord post)
        {
            return new TwitterDirectMessage { Id = post.Id, Text = post.Text, CreatedDate = post.Created, Sender = Find(post.UserId).ScreenName, Recipient = Find(post.RecipientId).ScreenName };
        }
    }
}
