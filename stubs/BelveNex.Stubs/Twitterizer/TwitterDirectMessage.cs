// Stand-in for the Twitterizer client library: a direct message, and sending and listing them
// on the stand-in service (TwitterStore).
using System;
using System.Linq;

namespace Twitterizer
{
    public class TwitterDirectMessage
    {
        public decimal Id { get; set; }

        public DateTime CreatedDate { get; set; }

        /// <summary>The recipient's screen name.</summary>
        public string Recipient { get; set; }

        /// <summary>The sender's screen name.</summary>
        public string Sender { get; set; }

        public string Text { get; set; }

        /// <summary>
        /// Sends a message to the user (screen name or ID); FileNotFound for an unknown user.
        /// </summary>
        public static TwitterResponse<TwitterDirectMessage> Send(OAuthTokens tokens, string user, string text)
        {
            return TwitterStore.Call(tokens, (store, me) =>
            {
                UserRecord to = store.Find(user);
                if (to == null)
                    return TwitterStore.Answer<TwitterDirectMessage>(RequestResult.FileNotFound, null);
                return TwitterStore.Answer(RequestResult.Success, store.ToMessage(store.Add(store.DirectMessages, me.Id, to.Id, text)));
            });
        }

        /// <summary>The messages the account received, newest first.</summary>
        public static TwitterResponse<TwitterDirectMessageCollection> DirectMessages(OAuthTokens tokens, DirectMessagesOptions options)
        {
            return List(tokens, options, false);
        }

        /// <summary>The messages the account sent, newest first.</summary>
        public static TwitterResponse<TwitterDirectMessageCollection> DirectMessagesSent(OAuthTokens tokens, DirectMessagesSentOptions options)
        {
            return List(tokens, options, true);
        }

        private static TwitterResponse<TwitterDirectMessageCollection> List(OAuthTokens tokens, TimelineOptions options, bool sent)
        {
            return TwitterStore.Call(tokens, (store, me) => TwitterStore.Answer(RequestResult.Success,
                TwitterStore.Fill<TwitterDirectMessageCollection, TwitterDirectMessage>(
                    TwitterStore.Page(store.DirectMessages.Where(p => (sent ? p.UserId : p.RecipientId) == me.Id), options).Select(store.ToMessage))));
        }
    }
}
