using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using BelveNex.Plugins.Network.Actions;
using BelveNex.Plugins.Network.Constructs;
using BelveNex.Plugins.Runtime;
using BelveNex.Plugins.Types;
using BelveNex.Resources.Plugins.Network;
using Facebook;

namespace BelveNex.Plugins.Network.Core
{
    /// <summary>
    /// The Facebook activities' calls, made with the account's stored token once it has passed
    /// the token check.
    /// </summary>
    public class Facebookclient
    {
        /// <summary>Posts the message to the page's feed, or to the user's own when no page is given.</summary>
        public void UpdateStatus(FBConstruct args, ActivityRuntime runtime)
        {
            FacebookClient client = Connect(args, runtime);
            string target = string.IsNullOrWhiteSpace(args.PageID) ? "me" : args.PageID.Trim();
            JsonObject post = Call(() => client.Post(target + "/feed", new { message = args.Message }));
            runtime.Log(R.LogFacebookStatusPosted_f, post["id"]);
        }

        /// <summary>
        /// Uploads the files with the comment to the profile, to the album, or to a new album;
        /// returns the new ids.
        /// </summary>
        public DataSet UploadPhoto(FBConstruct args, ActivityRuntime runtime)
        {
            FacebookClient client = Connect(args, runtime);
            string target = "me";
            if (args.PhotoType == PhotoTypes.UsePhotoAlbum)
            {
                target = args.AlbumID.Trim();
            }
            else if (args.PhotoType == PhotoTypes.CreatePhotoAlbum)
            {
                target = (string)Call(() => client.Post("me/albums", new { name = args.AlbumTitle, message = args.Comment }))["id"];
            }

            DataSet ds = new DataSet(new[] { "FileName", "PhotoID", "AlbumID" });
            foreach (string file in args.FileList ?? new List<string>())
            {
                FacebookMediaObject media = new FacebookMediaObject { FileName = Path.GetFileName(file) };
                media.SetValue(File.ReadAllBytes(file));
                JsonObject photo = Call(() => client.Post(target + "/photos", new { message = args.Comment, source = media }));
                ds.Rows.Add(ds.CreateRow(file, photo["id"], target == "me" ? string.Empty : target));
                runtime.Log(R.LogFacebookPhotoUploaded_f, file, photo["id"]);
            }
            if (ds.Rows.Count == 0)
                runtime.Log(R.ActivityResultEmpty);
            return ds;
        }

        /// <summary>
        /// Searches by type: a user by id or by friend name, users by hometown or location, and
        /// pages, places, checkins and the rest by name, place, distance and time.
        /// </summary>
        public void Search(FBConstruct args, ActivityRuntime runtime, out DataSet ds)
        {
            FacebookClient client = Connect(args, runtime);
            IEnumerable<JsonObject> rows;
            if (args.SearchType == SearchTypes.SearchTypeUserId && args.bUseFriendName)
            {
                rows = Data(Call(() => client.Get("me/friends")))
                    .Where(f => string.Equals(Convert.ToString(f["name"]), (args.SpecificUser ?? string.Empty).Trim(), StringComparison.OrdinalIgnoreCase));
            }
            else if (args.SearchType == SearchTypes.SearchTypeUserId)
            {
                rows = new[] { Call(() => client.Get(args.QueryParam.Trim())) };
            }
            else
            {
                Dictionary<string, object> parameters = new Dictionary<string, object> { { "type", args.SearchType.GetParameter() } };
                if (args.SearchType == SearchTypes.SearchTypeUserHometown)
                    parameters["field"] = "hometown";
                if (args.SearchType == SearchTypes.SearchTypeUserLocation)
                    parameters["field"] = "location";
                if (!string.IsNullOrWhiteSpace(args.Latitude) && !string.IsNullOrWhiteSpace(args.Longitude))
                    parameters["center"] = args.Latitude.Trim() + "," + args.Longitude.Trim();
                string[] names = { "q", "distance", "place", "since", "until", "limit" };
                string[] values = { args.QueryParam, args.Distance, args.PlaceID, args.Since, args.Until, args.Limit };
                for (int i = 0; i < names.Length; i++)
                {
                    if (!string.IsNullOrWhiteSpace(values[i]))
                        parameters[names[i]] = values[i].Trim();
                }
                rows = Data(Call(() => client.Get("search", parameters)));
            }
            ds = ToDataSet(rows.ToList(), runtime);
        }

        /// <summary>Runs the query; no rows leave no dataset.</summary>
        public void Query(FBConstruct args, ActivityRuntime runtime, out DataSet ds)
        {
            FacebookClient client = Connect(args, runtime);
            List<JsonObject> rows = Data(Call(() => client.Get("fql", new { q = args.Query }))).ToList();
            ds = rows.Count == 0 ? null : ToDataSet(rows, runtime);
            if (ds == null)
                runtime.Log(R.ActivityResultEmpty);
        }

        /// <summary>
        /// Reads the page's insights for the period into the account's figures; the dataset, when
        /// one is named, gets every value of the metrics named in Metric (all when none).
        /// </summary>
        public void Analytics(FBConstruct args, ref DataSet ds, ActivityRuntime runtime)
        {
            FacebookClient client = Connect(args, runtime);
            string page = string.IsNullOrWhiteSpace(args.PageID) ? "me" : args.PageID.Trim();
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            if (!string.IsNullOrWhiteSpace(args.TimePeriod))
                parameters["period"] = args.TimePeriod.Trim();
            // A session's construct still holds the last call's figures: this call reports only its own.
            args.TotalLikes = args.FriendsFans = args.PeopleTalkingAbout = args.WeeklyTotalReach = args.EngagedUsers = args.Virality = null;
            string[] wanted = (args.Metric ?? string.Empty).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(m => m.Trim()).ToArray();

            DataSet result = new DataSet(new[] { "Metric", "Period", "Value", "EndTime" });
            foreach (JsonObject metric in Data(Call(() => client.Get(page + "/insights", parameters))))
            {
                string name = Convert.ToString(metric["name"]);
                List<JsonObject> values = (metric["values"] as JsonArray ?? new JsonArray()).OfType<JsonObject>().ToList();
                string latest = values.Count == 0 ? string.Empty : ToText(values[values.Count - 1]["value"]);
                switch (name)
                {
                    case "page_fans": args.TotalLikes = latest; break;
                    case "page_friends_of_fans": args.FriendsFans = latest; break;
                    case "page_storytellers": args.PeopleTalkingAbout = latest; break;
                    case "page_impressions_unique": args.WeeklyTotalReach = latest; break;
                    case "page_engaged_users": args.EngagedUsers = latest; break;
                }
                if (wanted.Length == 0 || wanted.Contains(name))
                {
                    foreach (JsonObject value in values)
                        result.Rows.Add(result.CreateRow(name, ToText(metric["period"]), ToText(value["value"]), ToText(value["end_time"])));
                }
            }

            // Virality: the share of the people reached who talk about the page, in percent.
            double talking, reach;
            if (double.TryParse(args.PeopleTalkingAbout, NumberStyles.Float, CultureInfo.InvariantCulture, out talking)
                && double.TryParse(args.WeeklyTotalReach, NumberStyles.Float, CultureInfo.InvariantCulture, out reach) && reach > 0)
            {
                args.Virality = (talking * 100 / reach).ToString("0.##", CultureInfo.InvariantCulture);
            }
            if (!string.IsNullOrEmpty(args.AnalyticsDataSet))
                ds = result;
        }

        /// <summary>A client with the account's stored token, through the account's proxy.</summary>
        private static FacebookClient Connect(FBConstruct args, ActivityRuntime runtime)
        {
            FacebookClient client = new FacebookClient(FacebookSystemProperties.RetrieveToken(args.UserEmail, args.AppID, runtime));
            if (args.ProxyType == SlimProxyType.Custom)
                FacebookSystemProperties.SetProxy(client, args);
            return client;
        }

        /// <summary>Makes a graph call; a refusal fails the step with the service's message.</summary>
        private static JsonObject Call(Func<object> call)
        {
            try
            {
                return (JsonObject)call();
            }
            catch (FacebookApiException e)
            {
                throw new ActivityException(FacebookErrors.FacebookFailed, R.ErrorFacebookRequest_f, e);
            }
        }

        private static IEnumerable<JsonObject> Data(JsonObject answer)
        {
            return (answer["data"] as JsonArray ?? new JsonArray()).OfType<JsonObject>();
        }

        /// <summary>One row a result, one column each field any result has.</summary>
        private static DataSet ToDataSet(List<JsonObject> rows, ActivityRuntime runtime)
        {
            string[] columns = rows.SelectMany(r => r.Keys).Distinct().ToArray();
            DataSet ds = new DataSet(columns);
            foreach (JsonObject row in rows)
                ds.Rows.Add(ds.CreateRow(columns.Select(c => (object)ToText(row[c])).ToArray()));
            if (rows.Count == 0)
                runtime.Log(R.ActivityResultEmpty);
            return ds;
        }

        /// <summary>A value as text; arrays as their items joined with commas, objects as name=value pairs.</summary>
        private static string ToText(object value)
        {
            JsonObject json = value as JsonObject;
            if (json != null)
                return string.Join(";", json.Select(f => f.Key + "=" + ToText(f.Value)));
            JsonArray array = value as JsonArray;
            if (array != null)
                return string.Join(",", array.Select(ToText));
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }
    }
}
