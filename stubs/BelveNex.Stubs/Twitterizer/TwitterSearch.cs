// Stand-in for the Twitterizer client library: searching the statuses of the stand-in service
// (TwitterStore); the answer's Content is the service's JSON.
using System;
using System.Globalization;
using System.Linq;
using System.Web.Script.Serialization;

namespace Twitterizer
{
    public static class TwitterSearch
    {
        /// <summary>The statuses, newest first, that hold every word of the query (any case).</summary>
        public static TwitterResponse<TwitterStatusCollection> Search(OAuthTokens tokens, string query, SearchOptions options)
        {
            return TwitterStore.Call(tokens, (store, me) =>
            {
                string[] words = (query ?? string.Empty).Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                // Unlike Twitter's search, this stub understands no query operators such as OR or
                // from:, and it checks lang against the author's language (en when unset) rather
                // than the status's own language.
                var found = store.Statuses
                    .Select(p => new { Post = p, User = store.Find(p.UserId) })
                    .Where(s => words.All(w => (s.Post.Text ?? string.Empty).IndexOf(w, StringComparison.OrdinalIgnoreCase) >= 0)
                        && s.Post.Id > options.since_id
                        && (options.until == DateTime.MinValue || s.Post.Created < options.until.ToUniversalTime())
                        && (string.IsNullOrEmpty(options.lang) || string.Equals(s.User.Language ?? "en", options.lang, StringComparison.OrdinalIgnoreCase)))
                    .OrderByDescending(s => s.Post.Id)
                    .Take(options.count > 0 ? options.count : 15)
                    .ToList();
                TwitterResponse<TwitterStatusCollection> response = TwitterStore.Answer(RequestResult.Success,
                    TwitterStore.Fill<TwitterStatusCollection, TwitterStatus>(found.Select(s => store.ToStatus(s.Post))));
                response.Content = new JavaScriptSerializer().Serialize(new
                {
                    statuses = found.Select(s => new
                    {
                        created_at = s.Post.Created.ToString("ddd MMM dd HH:mm:ss '+0000' yyyy", CultureInfo.InvariantCulture),
                        id = s.Post.Id,
                        text = s.Post.Text,
                        source = (string)null,
                        in_reply_to_user_id = (string)null,
                        user = new { id = s.User.Id, name = s.User.Name, screen_name = s.User.ScreenName }
                    })
                });
                return response;
            });
        }
    }
}
