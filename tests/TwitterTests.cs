/*
 * Checks the Twitter steps against a JSON store of users. The constructor writes the store into
 * StubsData's twitter folder before each test, so no state carries over from the test before.
 * Accounts are picked by access token: tok-a belongs to alice and tok-b to bob. Results are read
 * from task variables or, through Column, from dataset columns. Error returns the code of the
 * ActivityException that a step throws.
 */
using System;
using System.IO;
using System.Linq;
using BelveNex.Plugins.Network.Actions;
using BelveNex.Plugins.Runtime;
using BelveNex.Stubs;
using Xunit;

namespace Tests
{
    /// <summary>The Twitter jobs on a store of two accounts, alice and bob, written afresh for each test.</summary>
    public class TwitterTests
    {
        private const string Alice = "ACCESSTOKEN='tok-a' SECRETTOKEN='s'";
        private const string Bob = "ACCESSTOKEN='tok-b' SECRETTOKEN='s'";
        private const string Post = "<Twitter.UpdateStatus " + Alice + " MESSAGE='{0}' />";

        public TwitterTests()
        {
            string folder = StubsData.Folder("twitter");
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "store.json"), "{\"Users\":["
                + "{\"Id\":1,\"ScreenName\":\"alice\",\"Name\":\"Alice\",\"AccessToken\":\"tok-a\"},"
                + "{\"Id\":2,\"ScreenName\":\"bob\",\"Name\":\"Bob\",\"AccessToken\":\"tok-b\"}]}");
        }

        private static Task Run(string steps)
        {
            return new Task().Run(steps);
        }

        private static Task Posted(string first, string second, string steps)
        {
            // Both posts are made as alice before the other steps. In a fresh store they get IDs 1
            // and 2, oldest first, which later tests rely on.
            return Run(string.Format(Post, first) + string.Format(Post, second) + steps);
        }

        /// <summary>One column of a dataset, row by row.</summary>
        private static string[] Column(Task task, string dataset, string column)
        {
            int index = task.Runtime.Datasets[dataset].Columns.IndexOf(column);
            // Convert.ToString turns a null cell into an empty string, so each row yields exactly
            // one entry.
            return task.Runtime.Datasets[dataset].Rows.Select(r => Convert.ToString(r[index])).ToArray();
        }

        private static Enum Error(string steps)
        {
            return Assert.Throws<ActivityException>(() => Run(steps)).Code;
        }

        [Fact]
        public void UpdateStatusPostsAsTheTokensAccount()
        {
            Task task = Run("<Twitter.UpdateStatus " + Alice + " MESSAGE='hello' DATASET='p' />");
            Assert.Equal(new[] { "hello" }, Column(task, "p", "Text"));
            // TwitterUser holds the account's Name, Alice, and not its ScreenName.
            Assert.Equal(new[] { "Alice" }, Column(task, "p", "TwitterUser"));
        }

        [Fact]
        public void GetStatusReadsByIdAndTheNewest()
        {
            // Bob reads alice's first post by ID, so a status can be read by ID from any account.
            // Without an ID, GetStatus returns the account's newest status, here ID 2.
            Task task = Posted("one", "two", "<Twitter.GetStatus " + Bob + " ID='1' VARIABLE='first' />"
                + "<Twitter.GetStatus " + Alice + " VARIABLE='newest' DATASET='row' />");
            Assert.Equal("one", task["first"]);
            Assert.Equal("two", task["newest"]);
            Assert.Equal(new[] { "2" }, Column(task, "row", "ID"));
        }

        [Fact]
        public void DeleteStatusRemovesTheNewestThenById()
        {
            Task task = Posted("one", "two", "<Twitter.DeleteStatus " + Alice + " VARIABLE='gone' />"
                + "<Twitter.DeleteStatus " + Alice + " ID='1' VARIABLE='gone2' />"
                + "<Twitter.GetTimeline " + Alice + " TYPE='Mine' DATASET='left' />");
            // Without an ID, the newest status, two, is deleted and its text stored. The second
            // step then deletes ID 1, which leaves alice's own timeline empty.
            Assert.Equal("two", task["gone"]);
            Assert.Equal("one", task["gone2"]);
            Assert.Empty(task.Runtime.Datasets["left"].Rows);
        }

        [Fact]
        public void FollowUserAddsAFriend()
        {
            Task task = Run("<Twitter.FollowUser " + Alice + " USER='bob' /><Twitter.GetFriends " + Alice + " DATASET='f' />");
            Assert.Equal(new[] { "bob" }, Column(task, "f", "ScreenName"));
        }

        [Fact]
        public void StopFollowingUserRemovesTheFriend()
        {
            Task task = Run("<Twitter.FollowUser " + Alice + " USER='bob' /><Twitter.StopFollowingUser " + Alice + " USER='bob' />"
                + "<Twitter.GetFollowers " + Bob + " DATASET='f' />");
            // Alice was bob's only follower, so after she stops following, his list has no rows.
            Assert.Empty(task.Runtime.Datasets["f"].Rows);
        }

        [Fact]
        public void GetTimelineReadsOwnAndHomeWithParameters()
        {
            Task task = Posted("one", "two", "<Twitter.FollowUser " + Bob + " USER='alice' />"
                + "<Twitter.UpdateStatus " + Bob + " MESSAGE='three' />"
                + "<Twitter.GetTimeline " + Alice + " TYPE='Mine' DATASET='mine'><Parameter NAME='count' VALUE='1' /></Twitter.GetTimeline>"
                + "<Twitter.GetTimeline " + Bob + " TYPE='Home' DATASET='home' />"
                + "<Twitter.GetTimeline " + Bob + " TYPE='Mine' DATASET='hers'><Parameter NAME='screen_name' VALUE='alice' />"
                + "<Parameter NAME='max_id' VALUE='1' /></Twitter.GetTimeline>");
            // Bob follows alice and posts three as ID 3. count=1 keeps only alice's newest post.
            // Home gives bob's own statuses and those he follows, newest first. screen_name with
            // max_id=1 reads alice's statuses up to ID 1, which is only one.
            Assert.Equal(new[] { "two" }, Column(task, "mine", "Text"));
            Assert.Equal(new[] { "three", "two", "one" }, Column(task, "home", "Text"));
            Assert.Equal(new[] { "one" }, Column(task, "hers", "Text"));
        }

        [Fact]
        public void GetMentionsListsStatusesNamingTheAccount()
        {
            Task task = Posted("hi @bob", "hi @bobby", "<Twitter.GetMentions " + Bob + " DATASET='m' />");
            // hi @bobby is left out, so a mention must name bob in full and not merely start with
            // his name.
            Assert.Equal(new[] { "hi @bob" }, Column(task, "m", "Text"));
        }

        [Fact]
        public void SendDirectMessageReturnsTheMessage()
        {
            Task task = Run("<Twitter.SendDirectMessage " + Alice + " USER='bob' MESSAGE='psst' DATASET='d' />");
            Assert.Equal(new[] { "bob" }, Column(task, "d", "Recipient"));
            // Recipient and Sender hold screen names, not display names.
            Assert.Equal(new[] { "alice" }, Column(task, "d", "Sender"));
        }

        [Fact]
        public void GetDirectMessagesReadsReceivedOrSent()
        {
            Task task = Run("<Twitter.SendDirectMessage " + Alice + " USER='bob' MESSAGE='to bob' />"
                + "<Twitter.SendDirectMessage " + Bob + " USER='alice' MESSAGE='to alice' />"
                + "<Twitter.GetDirectMessages " + Bob + " MESSAGETYPE='Received' DATASET='in' />"
                + "<Twitter.GetDirectMessages " + Bob + " MESSAGETYPE='Sent' DATASET='out' />");
            Assert.Equal(new[] { "to bob" }, Column(task, "in", "Text"));
            // Received lists the messages sent to bob, and Sent lists those sent by him.
            Assert.Equal(new[] { "to alice" }, Column(task, "out", "Text"));
        }

        [Fact]
        public void GetFriendsOfAnotherUserByScreenName()
        {
            Task task = Run("<Twitter.FollowUser " + Bob + " USER='alice' />"
                + "<Twitter.GetFriends " + Alice + " DATASET='f'><Parameter NAME='screen_name' VALUE='bob' /></Twitter.GetFriends>");
            // screen_name asks for bob's friends although the token is alice's. Bob follows alice,
            // so alice is listed.
            Assert.Equal(new[] { "alice" }, Column(task, "f", "ScreenName"));
        }

        [Fact]
        public void GetFollowersOfTheAccountAndOfAUserById()
        {
            Task task = Run("<Twitter.FollowUser " + Bob + " USER='alice' />"
                + "<Twitter.GetFollowers " + Alice + " DATASET='mine' />"
                + "<Twitter.GetFollowers " + Alice + " DATASET='his'><Parameter NAME='user_id' VALUE='2' /></Twitter.GetFollowers>");
            Assert.Equal(new[] { "bob" }, Column(task, "mine", "ScreenName"));
            // No one follows bob, so user_id 2 yields a dataset whose only column is ID.
            Assert.Equal(new[] { "ID" }, task.Runtime.Datasets["his"].Columns);
        }

        [Fact]
        public void FriendsAndFollowersOverAHundredAreAllListed()
        {
            // Range(3, 101) makes 101 users with IDs 3 to 103, each following bob and followed by
            // him. That is one more than a hundred on both lists. The rewritten store holds bob
            // with tok-b but no alice.
            string users = string.Concat(Enumerable.Range(3, 101).Select(i => ",{\"Id\":" + i + ",\"ScreenName\":\"u" + i + "\"}"));
            string follows = string.Join(",", Enumerable.Range(3, 101).Select(i => "{\"FollowerId\":" + i + ",\"FriendId\":2},{\"FollowerId\":2,\"FriendId\":" + i + "}"));
            File.WriteAllText(Path.Combine(StubsData.Folder("twitter"), "store.json"), "{\"Users\":["
                + "{\"Id\":2,\"ScreenName\":\"bob\",\"AccessToken\":\"tok-b\"}" + users + "],\"Friendships\":[" + follows + "]}");
            Task task = Run("<Twitter.GetFriends " + Bob + " DATASET='friends' /><Twitter.GetFollowers " + Bob + " DATASET='followers' />");
            Assert.Equal(101, task.Runtime.Datasets["friends"].Rows.Count);
            Assert.Equal(101, task.Runtime.Datasets["followers"].Rows.Count);
        }

        [Fact]
        public void SearchMatchesTheText()
        {
            Task task = Posted("I like cheese", "I like bread", "<Twitter.Search " + Bob + " QUERY='CHEESE like' DATASET='s' />");
            // CHEESE like matches regardless of case and word order, while the bread post fails
            // for lacking cheese. FromUser gives the poster's screen name.
            Assert.Equal(new[] { "I like cheese" }, Column(task, "s", "Text"));
            Assert.Equal(new[] { "alice" }, Column(task, "s", "FromUser"));
        }

        [Fact]
        public void UnknownAccessTokenEndsInTheAccessError()
        {
            // Every listed step fails with the same code when no user in the store holds the
            // token.
            Assert.Equal(TwitterErrors.AccessDenied, Error("<Twitter.UpdateStatus ACCESSTOKEN='nobody' MESSAGE='x' />"));
            Assert.Equal(TwitterErrors.AccessDenied, Error("<Twitter.GetStatus ACCESSTOKEN='nobody' VARIABLE='v' />"));
            Assert.Equal(TwitterErrors.AccessDenied, Error("<Twitter.GetFriends ACCESSTOKEN='nobody' DATASET='f' />"));
            Assert.Equal(TwitterErrors.AccessDenied, Error("<Twitter.DeleteStatus ACCESSTOKEN='nobody' VARIABLE='v' />"));
            Assert.Equal(TwitterErrors.AccessDenied, Error("<Twitter.Search ACCESSTOKEN='nobody' QUERY='x' DATASET='s' />"));
            Assert.Equal(TwitterErrors.AccessDenied, Error("<Twitter.GetFollowers ACCESSTOKEN='nobody' DATASET='f' />"));
            Assert.Equal(TwitterErrors.AccessDenied, Error("<Twitter.GetDirectMessages ACCESSTOKEN='nobody' DATASET='d' />"));
            Assert.Equal(TwitterErrors.AccessDenied, Error("<Twitter.SendDirectMessage ACCESSTOKEN='nobody' USER='bob' MESSAGE='x' DATASET='d' />"));
        }

        [Fact]
        public void UnknownStatusOrUserEndsInNotFound()
        {
            Assert.Equal(TwitterErrors.FailedToFindStatus, Error("<Twitter.GetStatus " + Alice + " ID='9' VARIABLE='v' />"));
            Assert.Equal(TwitterErrors.FailedToFindStatus, Error("<Twitter.DeleteStatus " + Alice + " ID='9' VARIABLE='v' />"));
            Assert.Equal(TwitterErrors.FailedToFindUser, Error("<Twitter.FollowUser " + Alice + " USER='carol' />"));
            Assert.Equal(TwitterErrors.FailedToFindUser, Error("<Twitter.SendDirectMessage " + Alice + " USER='carol' MESSAGE='x' DATASET='d' />"));
        }

        [Fact]
        public void PublicAndFriendsTimelinesAreRefused()
        {
            // The Public and Friends types are refused as out of range, while Mine and Home work
            // in the tests above.
            Assert.Equal(TwitterErrors.ParameterOutOfRange, Error("<Twitter.GetTimeline " + Alice + " TYPE='Public' DATASET='t' />"));
            Assert.Equal(TwitterErrors.ParameterOutOfRange, Error("<Twitter.GetTimeline " + Alice + " TYPE='Friends' DATASET='t' />"));
        }

        [Fact]
        public void EmptyResultsStillCreateTheirDatasets()
        {
            Task task = Run("<Twitter.GetTimeline " + Alice + " TYPE='Home' DATASET='t' />"
                + "<Twitter.GetMentions " + Alice + " DATASET='m' />"
                + "<Twitter.GetDirectMessages " + Alice + " DATASET='d' />"
                + "<Twitter.Search " + Alice + " QUERY='x' DATASET='q' />");
            // With no rows, timeline and mention datasets carry only the ID column. The direct
            // message and search datasets still get their full sets of 5 and 6 columns.
            Assert.Equal(new[] { "ID" }, task.Runtime.Datasets["t"].Columns);
            Assert.Equal(new[] { "ID" }, task.Runtime.Datasets["m"].Columns);
            Assert.Equal(5, task.Runtime.Datasets["d"].Columns.Count);
            Assert.Empty(task.Runtime.Datasets["d"].Rows);
            Assert.Equal(6, task.Runtime.Datasets["q"].Columns.Count);
            Assert.Empty(task.Runtime.Datasets["q"].Rows);
        }
    }
}
