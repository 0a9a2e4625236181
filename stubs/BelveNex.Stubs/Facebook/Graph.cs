// Stand-in for Facebook's graph service (it can't be had here): answers the client's calls from
// a store, STUBS_DATA/facebook/graph.json:
//   { "tokens": { "<access token>": "<user id>" },
//     "objects": { "<id>": { "id": "<id>", "type": "user|page|post|album|photo|place|...", ... } } }
// A user's "friends" lists ids, a page's "insights" lists { name, period, values: [{ value,
// end_time }] }; posts, albums and photos name their owner in "parent". Uploaded files are kept
// under STUBS_DATA/facebook/photos.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web.Script.Serialization;
using BelveNex.Stubs;

namespace Facebook
{
    internal class Graph
    {
        private static readonly object Gate = new object();
        private readonly Dictionary<string, object> objects;
        private readonly Dictionary<string, object> me;
        private readonly IDictionary<string, object> args;

        private Graph(Dictionary<string, object> root, string token, IDictionary<string, object> args)
        {
            this.args = args;
            objects = Section(root, "objects");
            object userId;
            if (string.IsNullOrEmpty(token) || !Section(root, "tokens").TryGetValue(token, out userId))
                throw new FacebookOAuthException("(#190) Invalid OAuth access token.");
            me = Find(Convert.ToString(userId));
        }

        /// <summary>Answers one call; a Post is kept in the store.</summary>
        public static object Call(bool post, string token, string path, IDictionary<string, object> args)
        {
            lock (Gate)
            {
                string file = StubsData.Folder("facebook", "graph.json");
                JavaScriptSerializer json = new JavaScriptSerializer { MaxJsonLength = int.MaxValue };
                Dictionary<string, object> root = File.Exists(file)
                    ? (Dictionary<string, object>)json.DeserializeObject(File.ReadAllText(file))
                    : new Dictionary<string, object>();
                Graph graph = new Graph(root, token, args);
                string[] parts = path.Trim('/').Split('/');
                object result = post ? graph.Post(parts) : graph.Get(parts);
                if (post)
                    File.WriteAllText(file, json.Serialize(root));
                return JsonObject.From(result);
            }
        }

        private object Get(string[] parts)
        {
            if (parts[0] == "search")
                return Data(Search());
            if (parts[0] == "fql")
                return Data(Fql(Arg("q")));
            Dictionary<string, object> target = Find(parts[0]);
            // A connection other than friends or insights ends in error 100 in this stub, unlike
            // the graph service, which also answers connections such as feed, albums and photos.
            return parts.Length == 1 ? Fields(target) : Data(Connection(target, parts[1]));
        }

        private object Post(string[] parts)
        {
            Dictionary<string, object> target = Find(parts[0]);
            // Only feed, albums and photos can be posted to here, and anything else is rejected
            // with error 100, unlike the graph service, which also takes other publishing edges
            // such as a post's comments.
            string type = parts.Length == 2 && parts[1] == "feed" ? "post"
                : parts.Length == 2 && parts[1] == "albums" ? "album"
                : parts.Length == 2 && parts[1] == "photos" ? "photo" : null;
            if (type == null)
                throw new FacebookApiException("(#100) Unknown path " + string.Join("/", parts));

            string id = NewId();
            Dictionary<string, object> created = new Dictionary<string, object>
            {
                { "id", id }, { "type", type }, { "parent", target["id"] }, { "from", me["id"] },
                { "created_time", DateTime.UtcNow.ToString("s", CultureInfo.InvariantCulture) + "+0000" }
            };
            if (type == "album")
            {
                created["name"] = Required("name");
                created["description"] = Arg("message");
            }
            else if (type == "photo")
            {
                FacebookMediaObject source = args.ContainsKey("source") ? args["source"] as FacebookMediaObject : null;
                if (source == null || source.GetValue() == null)
                    throw new FacebookApiException("(#324) Requires upload file");
                if (Text(target, "type") != "user" && Text(target, "type") != "album" && Text(target, "type") != "page")
                    throw new FacebookApiException("(#100) Photos can't be added to " + target["id"]);
                string folder = StubsData.Folder("facebook", "photos");
                Directory.CreateDirectory(folder);
                created["file"] = id + Path.GetExtension(source.FileName);
                created["size"] = source.GetValue().Length;
                created["name"] = Arg("message");
                File.WriteAllBytes(Path.Combine(folder, (string)created["file"]), source.GetValue());
            }
            else
            {
                // A feed post needs a message in this stub, whereas the graph service also accepts
                // a post that carries only a link.
                created["message"] = Required("message");
            }
            objects[id] = created;
            return new Dictionary<string, object> { { "id", id } };
        }

        private IEnumerable<object> Connection(Dictionary<string, object> target, string name)
        {
            if (name == "friends")
                return ((target.ContainsKey("friends") ? (IEnumerable)target["friends"] : null) ?? new object[0])
                    .Cast<object>().Select(id => Fields(Find(Convert.ToString(id))));
            if (name == "insights")
                return ((target.ContainsKey("insights") ? (IEnumerable)target["insights"] : null) ?? new object[0])
                    .Cast<Dictionary<string, object>>().Where(m => Arg("period") == null || Text(m, "period") == Arg("period"));
            throw new FacebookApiException("(#100) Unknown connection " + name);
        }

        /// <summary>Objects of a type whose field (q against "field", default name) holds the text, near a center, at a place, in a time span.</summary>
        private IEnumerable<object> Search()
        {
            IEnumerable<Dictionary<string, object>> found = All(Required("type"));
            string q = Arg("q"), field = Arg("field") ?? "name";
            if (!string.IsNullOrEmpty(q))
                found = found.Where(o => Text(o, field).IndexOf(q, StringComparison.OrdinalIgnoreCase) >= 0);
            if (!string.IsNullOrEmpty(Arg("center")))
            {
                double[] center = Arg("center").Split(',').Select(v => double.Parse(v, CultureInfo.InvariantCulture)).ToArray();
                double distance = string.IsNullOrEmpty(Arg("distance")) ? 1000 : double.Parse(Arg("distance"), CultureInfo.InvariantCulture);
                found = found.Where(o => o.ContainsKey("latitude") && o.ContainsKey("longitude")
                    && Meters(center[0], center[1], Convert.ToDouble(o["latitude"]), Convert.ToDouble(o["longitude"])) <= distance);
            }
            if (!string.IsNullOrEmpty(Arg("place")))
                found = found.Where(o => Text(o, "place") == Arg("place"));
            if (!string.IsNullOrEmpty(Arg("since")))
                found = found.Where(o => Time(Text(o, "created_time")) >= Time(Arg("since")));
            if (!string.IsNullOrEmpty(Arg("until")))
                found = found.Where(o => Time(Text(o, "created_time")) <= Time(Arg("until")));
            if (!string.IsNullOrEmpty(Arg("limit")))
                found = found.Take(int.Parse(Arg("limit"), CultureInfo.InvariantCulture));
            return found.Select(Fields);
        }

        /// <summary>SELECT cols FROM table [WHERE col = value [AND ...]]; a user's uid (else table_id) is its id, me() the caller.</summary>
        private IEnumerable<object> Fql(string query)
        {
            Match m = Regex.Match(query ?? string.Empty, @"^\s*SELECT\s+(.+?)\s+FROM\s+(\w+)(?:\s+WHERE\s+(.+?))?\s*;?\s*$", RegexOptions.IgnoreCase);
            if (!m.Success)
                throw new FacebookApiException("(#601) Parser error: " + query);
            string[] columns = m.Groups[1].Value.Split(',').Select(c => c.Trim()).ToArray();
            string table = m.Groups[2].Value.ToLowerInvariant();
            string key = table == "user" ? "uid" : table + "_id";
            Func<Dictionary<string, object>, string, object> value = (o, c) => c == key ? o["id"] : (o.ContainsKey(c) ? o[c] : null);

            IEnumerable<Dictionary<string, object>> rows = All(table);
            // Only equality conditions joined by AND are understood, and anything else raises
            // parser error 601, unlike FQL, which also allows operators such as IN, comparisons
            // and subqueries.
            Regex condition = new Regex(@"\G\s*(\w+)\s*=\s*(?:'((?:[^']|'')*)'|""([^""]*)""|(\S+))\s*(?:AND\b|$)", RegexOptions.IgnoreCase);
            int at = 0;
            string where = m.Groups[3].Value;
            while (at < where.Length)
            {
                Match c = condition.Match(where, at);
                if (!c.Success || c.Length == 0)
                    throw new FacebookApiException("(#601) Parser error at: " + where.Substring(at));
                at += c.Length;
                string column = c.Groups[1].Value;
                string wanted = c.Groups[2].Success ? c.Groups[2].Value.Replace("''", "'") : c.Groups[3].Success ? c.Groups[3].Value : c.Groups[4].Value;
                if (wanted.Equals("me()", StringComparison.OrdinalIgnoreCase))
                    wanted = Text(me, "id");
                rows = rows.Where(o => Convert.ToString(value(o, column), CultureInfo.InvariantCulture) == wanted).ToList();
            }
            return rows.Select(o => (object)columns.ToDictionary(c => c, c => value(o, c))).ToList();
        }

        private IEnumerable<Dictionary<string, object>> All(string type)
        {
            return objects.Values.OfType<Dictionary<string, object>>().Where(o => Text(o, "type") == type).ToList();
        }

        /// <summary>An object as an answer gives it: its fields, without its connections (lists).</summary>
        private static object Fields(Dictionary<string, object> o)
        {
            return o.Where(f => !(f.Value is IEnumerable) || f.Value is string).ToDictionary(f => f.Key, f => f.Value);
        }

        private Dictionary<string, object> Find(string id)
        {
            if (id == "me")
                return me;
            object found;
            if (!objects.TryGetValue(id, out found))
                throw new FacebookApiException("(#803) Some of the aliases you requested do not exist: " + id);
            return (Dictionary<string, object>)found;
        }

        private string NewId()
        {
            long n = 1000 + objects.Count;
            while (objects.ContainsKey(n.ToString(CultureInfo.InvariantCulture)))
                n++;
            return n.ToString(CultureInfo.InvariantCulture);
        }

        private string Arg(string name)
        {
            object value;
            return args.TryGetValue(name, out value) && value != null ? Convert.ToString(value, CultureInfo.InvariantCulture) : null;
        }

        private string Required(string name)
        {
            string value = Arg(name);
            if (string.IsNullOrEmpty(value))
                throw new FacebookApiException("(#100) Missing parameter " + name);
            return value;
        }

        private static Dictionary<string, object> Data(IEnumerable<object> items)
        {
            // Lists come back wrapped in data alone, without the paging links that the graph
            // service adds to the lists a connection answers.
            return new Dictionary<string, object> { { "data", items.ToList() } };
        }

        private static Dictionary<string, object> Section(Dictionary<string, object> root, string name)
        {
            if (!root.ContainsKey(name))
                root[name] = new Dictionary<string, object>();
            return (Dictionary<string, object>)root[name];
        }

        private static string Text(Dictionary<string, object> o, string name)
        {
            return o.ContainsKey(name) ? Convert.ToString(o[name], CultureInfo.InvariantCulture) ?? string.Empty : string.Empty;
        }

        /// <summary>A time given as Unix seconds or as a date.</summary>
        private static DateTime Time(string text)
        {
            long seconds;
            if (long.TryParse(text, out seconds))
                return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(seconds);
            DateTime time;
            return DateTime.TryParse(text.Replace("+0000", "Z"), CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out time) ? time : DateTime.MinValue;
        }

        private static double Meters(double lat1, double lon1, double lat2, double lon2)
        {
            double r = Math.PI / 180, dLat = (lat2 - lat1) * r, dLon = (lon2 - lon1) * r;
            double a = Math.Sin(dLat / 2) * Math.Sin(dLat / 2) + Math.Cos(lat1 * r) * Math.Cos(lat2 * r) * Math.Sin(dLon / 2) * Math.Sin(dLon / 2);
            return 6371000 * 2 * Math.Atan2(Math.Sqrt(a), Math.Sqrt(1 - a));
        }
    }
}
