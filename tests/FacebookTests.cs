/*
 * Checks the Facebook jobs against a graph whose tokens and objects are kept in a JSON store file,
 * with the account's token saved encrypted in an accounts file. The constructor rewrites both
 * before each test. Every test therefore starts with one token mapped to user 100, three users,
 * two pages and insights on page 200. Steps passed to Run follow a CreateSession named fb and
 * refer to it through the Session attributes; other steps sign in directly through the Account
 * attributes. Results are read from task variables, datasets, sessions, the store text or the
 * error code.
 */
using System;
using System.IO;
using BelveNex.Plugins.Network.Actions;
using BelveNex.Plugins.Network.Runtime.Activities.Facebook;
using BelveNex.Plugins.Runtime;
using Xunit;

namespace Tests
{
    /// <summary>The Facebook jobs against the graph stand-in's store, with a stored account.</summary>
    public class FacebookTests
    {
        private const string Account = "USEREMAIL='ann@example.com' USERPASSWORD='pw' ";
        private const string Session = "PROVIDER='BelveNexEngine' SESSIONNAME='fb' ";
        /// <summary>
        /// Both paths depend on the STUBS_DATA and BELVENEX_APPDATA environment variables; if
        /// either is unset, Path.Combine throws and the class cannot be initialised.
        /// </summary>
        private static readonly string Store = Path.Combine(Environment.GetEnvironmentVariable("STUBS_DATA"), "facebook", "graph.json");
        private static readonly string Accounts = Path.Combine(Environment.GetEnvironmentVariable("BELVENEX_APPDATA"), "Facebook", "accounts.txt");

        public FacebookTests()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Store));
            // Written with single quotes for readability and turned into valid JSON by the
            // Replace; the token tok-ann maps to user 100, whose only friend is 101.
            File.WriteAllText(Store, (@"{ 'tokens': { 'tok-ann': '100' }, 'objects': {
                '100': { 'id': '100', 'type': 'user', 'name': 'Ann Lee', 'email': 'ann@example.com', 'hometown': 'Oslo', 'friends': ['101'] },
                '101': { 'id': '101', 'type': 'user', 'name': 'Bob Berg', 'hometown': 'Oslo' },
                '102': { 'id': '102', 'type': 'user', 'name': 'Cid Moe', 'hometown': 'Rome' },
                '200': { 'id': '200', 'type': 'page', 'name': 'Oslo Coffee', 'insights': [
                    { 'name': 'page_fans', 'period': 'lifetime', 'values': [ { 'value': 1200 }, { 'value': 1250 } ] },
                    { 'name': 'page_storytellers', 'period': 'week', 'values': [ { 'value': 40 } ] },
                    { 'name': 'page_impressions_unique', 'period': 'week', 'values': [ { 'value': 800 } ] },
                    { 'name': 'page_engaged_users', 'period': 'day', 'values': [ { 'value': 30 } ] } ] },
                '201': { 'id': '201', 'type': 'page', 'name': 'Rome Pizza' } } }").Replace('\'', '"'));
            StoreToken("ann@example.com", "tok-ann");
        }

        private static void StoreToken(string email, string token)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Accounts));
            // Overwrites the file with one line of email, app id and encrypted token, so a later
            // call replaces the account instead of adding one.
            File.WriteAllText(Accounts, email + ",YOUR_FACEBOOK_APP_ID," + new QueryRuntime().Encrypt(token) + Environment.NewLine);
        }

        private static Task Run(string steps)
        {
            // The steps run after the session exists, so they can use Session; an empty string
            // only creates it.
            return new Task().Run("<Facebook.CreateSession " + Account + "SESSIONNAME='fb' />" + steps);
        }

        [Fact]
        public void CreateAndEndSession()
        {
            Task task = Run("");
            Assert.NotNull(task.Runtime.Sessions["fb"]);
            task.Run("<Facebook.EndSession SESSIONNAME='fb' />");
            Assert.False(task.Runtime.Sessions.ContainsKey("fb"));
        }

        [Fact]
        public void UpdateStatusPostsToOwnFeedAndToPage()
        {
            Run("<Facebook.UpdateStatus " + Session + "MESSAGE='Hello' />"
                + "<Facebook.UpdateStatus " + Account + "PAGEID='200' MESSAGE='Open late' />");
            string store = File.ReadAllText(Store);
            // The first post goes through the session to the user's own feed, parent 100. The
            // second signs in directly and posts to page 200, and both come from user 100. The
            // assertions rely on the store writing compact JSON with parent before from.
            Assert.Contains("\"parent\":\"100\",\"from\":\"100\"", store);
            Assert.Contains("\"message\":\"Hello\"", store);
            Assert.Contains("\"parent\":\"200\",\"from\":\"100\"", store);
            Assert.Contains("\"message\":\"Open late\"", store);
        }

        [Fact]
        public void UploadPhotoPutsFilteredFilesIntoNewAlbum()
        {
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "a.jpg"), "A");
            File.WriteAllText(Path.Combine(folder, "b.png"), "BB");
            File.WriteAllText(Path.Combine(folder, "notes.txt"), "x");
            Task task = Run("<Facebook.UploadPhoto " + Session + "PHOTOFILEPATH='" + folder + "' EXCLUDEMASK='*.txt' "
                + "PHOTOTYPE='CreatePhotoAlbum' ALBUMTITLE='Trip' COMMENT='From the trip' PHOTODATASET='photos' />");
            var rows = task.Runtime.Datasets["photos"].Rows;
            // notes.txt is dropped by EXCLUDEMASK, leaving two rows, each holding the file path,
            // the photo id and the album id.
            Assert.Equal(2, rows.Count);
            Assert.EndsWith("b.png", (string)rows[1][0]);
            string store = File.ReadAllText(Store);
            Assert.Contains("\"id\":\"" + rows[0][2] + "\",\"type\":\"album\"", store);
            // The album id from column 2 is stored with type album, and the second photo's parent
            // is that same album.
            Assert.Contains("\"id\":\"" + rows[1][1] + "\",\"type\":\"photo\",\"parent\":\"" + rows[1][2] + "\"", store);
        }

        [Fact]
        public void SearchFindsUsersByHometownPagesByNameAndFriendsByName()
        {
            Task task = Run("<Facebook.Search " + Session + "SEARCHTYPE='SearchTypeUserHometown' QUERYPARAM='oslo' SEARCHDATASET='users' />"
                + "<Facebook.Search " + Session + "SEARCHTYPE='SearchTypePage' QUERYPARAM='pizza' SEARCHDATASET='pages' />"
                + "<Facebook.Search " + Session + "SEARCHTYPE='SearchTypeUserId' USEFRIENDNAME='true' SPECIFICUSER='bob berg' SEARCHDATASET='friend' />");
            var users = task.Runtime.Datasets["users"];
            // The query oslo matches the hometown Oslo regardless of case, so users 100 and 101
            // are found and 102 from Rome is not; the id column is looked up by name, not
            // position.
            Assert.Equal(new[] { "100", "101" }, users.Rows.ConvertAll(r => (string)r[users.Columns.IndexOf("id")]));
            Assert.Equal("201", task.Runtime.Datasets["pages"].Rows[0][0]);
            // The query pizza matches only page 201 by name, and the name bob berg is found among
            // user 100's friends as 101.
            Assert.Equal("101", task.Runtime.Datasets["friend"].Rows[0][0]);
        }

        [Fact]
        public void QueryReadsRows()
        {
            Task task = Run("<Facebook.Query " + Session + "QUERY=\"SELECT name FROM user WHERE uid = 102\" QUERYDATASET='q' />");
            Assert.Equal("Cid Moe", task.Runtime.Datasets["q"].Rows[0][0]);
        }

        [Fact]
        public void AnalyticsFillsVariablesAndDataset()
        {
            Task task = new Task().Run("<Facebook.Analytics " + Account + "PAGEID='200' METRIC='page_fans' TOTALLIKESVAR='likes' "
                + "PEOPLETALKINGABOUTVAR='talk' WEEKLYTOTALREACHVAR='reach' VIRALITYVAR='vir' ANALYTICSDATASET='stats' />");
            // likes takes the last value of page_fans, 1250 rather than 1200. vir of 5 matches 40
            // storytellers over 800 reached, times 100. The two dataset rows match the two
            // page_fans values.
            Assert.Equal("1250", task["likes"]);
            Assert.Equal("800", task["reach"]);
            Assert.Equal("5", task["vir"]);
            Assert.Equal(2, task.Runtime.Datasets["stats"].Rows.Count);

            // A second run on one session reports only what the graph answered to it.
            task = new Task().Run("<Facebook.CreateSession " + Account + "PAGEID='200' SESSIONNAME='fb' />"
                + "<Facebook.Analytics " + Session + "TIMEPERIOD='week' VIRALITYVAR='vir' />"
                + "<Facebook.Analytics " + Session + "TIMEPERIOD='day' PEOPLETALKINGABOUTVAR='talk2' VIRALITYVAR='vir2' ENGAGEDUSERSVAR='eng2' />");
            // Both weekly insights exist, so the week run gives the same virality of 5.
            Assert.Equal("5", task["vir"]);
            // Only page_engaged_users has a day period, so eng2 gets 30 while the talk and
            // virality variables stay empty.
            Assert.Equal(new[] { "", "", "30" }, new[] { task["talk2"], task["vir2"], task["eng2"] });
        }

        [Fact]
        public void UnknownTokenEndsInExpiredTokenError()
        {
            StoreToken("ann@example.com", "tok-unknown");
            ActivityException e = Assert.Throws<ActivityException>(() => Run(""));
            // tok-unknown has no entry in the store's tokens, so creating the session fails as an
            // expired token.
            Assert.Equal(FacebookErrors.OAuthExceptionExpiredError, e.Code);
            // AUTOEXTENDTOKEN opens the sign-in window to extend it, which mono can't load.
            Exception extend = Record.Exception(() => new Task().Run("<Facebook.CreateSession " + Account + "SESSIONNAME='fb' AUTOEXTENDTOKEN='true' />"));
            Assert.Contains("PresentationFramework", extend.Message);
        }

        [Fact]
        public void MissingAccountFileAndMissingSessionAreRefused()
        {
            File.Delete(Accounts);
            ActivityException e = Assert.Throws<ActivityException>(() => new Task().Run("<Facebook.UpdateStatus " + Account + "MESSAGE='x' />"));
            Assert.Equal(FacebookErrors.COULDNT_FIND_AN_ACCOUNT, e.Code);
            StoreToken("ann@example.com", "tok-ann");
            // The token is stored again so this step fails on the missing session fb, not on the
            // account file.
            e = Assert.Throws<ActivityException>(() => new Task().Run("<Facebook.Search " + Session + "QUERYPARAM='x' SEARCHDATASET='d' />"));
            Assert.Equal(FacebookErrors.VARIABLE_NOT_EXISTS, e.Code);
        }

        [Fact]
        public void RequiredFieldsAreChecked()
        {
            ActivityException e = Assert.Throws<ActivityException>(() => Run("<Facebook.UpdateStatus " + Session + " />"));
            Assert.Equal(EngineError.ValueRequired, e.Code);
            // With KEYTYPE='CustomKey' and no further key attributes, the job fails on a missing
            // value.
            e = Assert.Throws<ActivityException>(() => Run("<Facebook.Query " + Account + "KEYTYPE='CustomKey' QUERY='SELECT name FROM user' QUERYDATASET='q' />"));
            Assert.Equal(EngineError.ValueRequired, e.Code);
            // A name made only of a space is refused as a variable name.
            e = Assert.Throws<ActivityException>(() => new Task().Run("<Facebook.EndSession SESSIONNAME=' ' />"));
            Assert.Equal(FacebookErrors.INVALID_VARIABLE_NAME, e.Code);
        }
    }
}
