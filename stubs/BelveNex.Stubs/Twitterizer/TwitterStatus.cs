// Stand-in for the Twitterizer client library: a status, and posting, reading and deleting one
// on the stand-in service (TwitterStore).
using System;
using System.Linq;

namespace Twitterizer
{
    public class TwitterStatus
    {
        public decimal Id { get; set; }

        public string Text { get; set; }

        public DateTime CreatedDate { get; set; }

        public decimal? InReplyToStatusId { get; set; }

        public decimal? InReplyToUserId { get; set; }

        public string InReplyToScreenName { get; set; }

        public bool? IsFavorited { get; set; }

        public bool? IsTruncated { get; set; }

        public string Source { get; set; }

        public TwitterStatus RetweetedStatus { get; set; }

        public TwitterUser User { get; set; }

        /// <summary>Posts a status for the account.</summary>
        public static TwitterResponse<TwitterStatus> Update(OAuthTokens tokens, string text)
        {
            return TwitterStore.Call(tokens, (store, me) => store.Answer(store.Add(store.Statuses, me.Id, 0, text)));
        }

        /// <summary>The status with the ID; FileNotFound when there is none.</summary>
        public static TwitterResponse<TwitterStatus> Show(OAuthTokens tokens, decimal id)
        {
            return TwitterStore.Call(tokens, (store, me) => store.Answer(store.Statuses.FirstOrDefault(p => p.Id == id)));
        }

        /// <summary>Deletes one of the account's own statuses and answers it; another's answers Unauthorized.</summary>
        public static TwitterResponse<TwitterStatus> Delete(OAuthTokens tokens, decimal id)
        {
            return TwitterStore.Call(tokens, (store, me) =>
            {
                PostRecord post = store.Statuses.FirstOrDefault(p => p.Id == id);
                if (post != null && post.UserId != me.Id)
                    return TwitterStore.Answer<TwitterStatus>(RequestResult.Unauthorized, null);
                TwitterResponse<TwitterStatus> response = store.Answer(post);
                if (post != null)
                {
                    store.Statuses.Remove(post);
                    store.Save();
                }
                return response;
            });
        }
    }
}
