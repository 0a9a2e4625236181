/*
 * Runs a Twitter search and stores the statuses it finds in a dataset. Parameters from the binder
 * fill SearchOptions. JavaScriptSerializer reads the raw reply into the nested classes below. Each
 * status becomes one row with six columns. A successful empty reply gives an ID-only dataset, and
 * every result, or any failure while reading it, goes through GetException.
 */
using BelveNex.Plugins.Network.Activities.Twitter;
using BelveNex.Plugins.Network.Actions;
using BelveNex.Plugins.Network.Binders.Twitter;
using BelveNex.Plugins.Runtime;
using BelveNex.Plugins.Types;
using BelveNex.Resources.Plugins.Network;
using System;
using Twitterizer;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;
using System.Web.Script.Serialization;

namespace BelveNex.Plugins.Network.Runtime.Activities.Twitter
{
    [ActivityRuntime(Executes = typeof(SearchActivity))]
    public class SearchRuntime : TwitterRuntime
    {
        /// <summary>
        /// Top-level shape of the search reply; only its statuses array is read by ExecuteStep.
        /// </summary>
        public class SearchQueryResult
        {
            private status[] statusesField;
            /// <summary>
            /// A null or absent array makes the row loop throw, which the inner catch handles.
            /// </summary>
            public status[] statuses
            {
                get { return statusesField; }
                set { statusesField = value; }
            }
        }

        /// <summary>
        /// One search hit. The property names are spelled like the reply's keys, so the serializer
        /// can fill them by name.
        /// </summary>
        public class status
        {
            private metadata metadataField;
            private string textField;
            private string idField;
            private string resultTypeField;
            private string createdAtField;
            private string idStrField;
            private string sourceField;
            private string inReplyToStatusIdField;
            private string inReplyToStatusIdStrField;
            private string inReplyToUserIdField;
            private user userField;
            private string locationField;
            /// <summary>
            /// Nested object that the serializer fills from the same reply.
            /// </summary>
            public metadata metadata
            {
                get { return metadataField; }
                set { metadataField = value; }
            }

            public string text
            {
                get { return textField; }
                set { textField = value; }
            }

            public string id
            {
                get { return idField; }
                set { idField = value; }
            }

            public string result_type
            {
                get { return resultTypeField; }
                set { resultTypeField = value; }
            }

            public string created_at
            {
                get { return createdAtField; }
                set { createdAtField = value; }
            }

            public string id_str
            {
                get { return idStrField; }
                set { idStrField = value; }
            }

            public string source
            {
                get { return sourceField; }
                set { sourceField = value; }
            }

            public string in_reply_to_status_id
            {
                get { return inReplyToStatusIdField; }
                set { inReplyToStatusIdField = value; }
            }

            public string in_reply_to_status_id_str
            {
                get { return inReplyToStatusIdStrField; }
                set { inReplyToStatusIdStrField = value; }
            }

            public string in_reply_to_user_id
            {
                get { return inReplyToUserIdField; }
                set { inReplyToUserIdField = value; }
            }

            /// <summary>
            /// Author of the hit; its id and screen_name become the ID and FromUser columns.
            /// </summary>
            public user user
            {
                get { return userField; }
                set { userField = value; }
            }

            public string location
            {
                get { return locationField; }
                set { locationField = value; }
            }
        }

        /// <summary>
        /// Language and result-type details attached to each hit.
        /// </summary>
        public class metadata
        {
            private string resultTypeField;
            private string isoLanguageCodeField;
            public string result_type
            {
                get { return resultTypeField; }
                set { resultTypeField = value; }
            }

            public string iso_language_code
            {
                get { return isoLanguageCodeField; }
                set { isoLanguageCodeField = value; }
            }
        }

        /// <summary>
        /// Author of a status; only id and screen_name reach the dataset.
        /// </summary>
        public class user
        {
            private string idField;
            private string nameField;
            private string screenNameField;
            public string id
            {
                get { return idField; }
                set { idField = value; }
            }

            public string name
            {
                get { return nameField; }
                set { nameField = value; }
            }

            public string screen_name
            {
                get { return screenNameField; }
                set { screenNameField = value; }
            }
        }

        // This method implements the guts of your activity exection
        protected override void ExecuteStep(ExecuteArgs args)
        {
            var binder = (SearchBinder)args.Binder;

            var query = binder.RQuery;
            var rDataset = binder.RDataset;
            Log(R.ActivityRunningTwitterSearch, query);

            // These are the defaults used when a parameter is absent.
            string lang = string.Empty;
            string locale = string.Empty;
            int rpp = 0;
            long sinceId = 0;
            string geoCode = string.Empty;
            bool showUser = false;
            DateTime until = DateTime.MinValue;
            string resultType = string.Empty;

            Progress = 30;
            try
            {
                foreach (var parameter in binder.NameValueCollection)
                {
                    var name = Evaluate(parameter.Name);
                    var value = Evaluate(parameter.Value);

                    // Names are evaluated and lowercased before matching, so "RPP" sets rpp.
                    // Unknown names are skipped, and a value that cannot be converted throws and
                    // ends up as TwitterFailed.
                    if (name.ToLower().Equals("lang")) lang = value;
                    else if (name.ToLower().Equals("locale")) locale = value;
                    else if (name.ToLower().Equals("rpp")) rpp = Convert.ToInt32(value);
                    else if (name.ToLower().Equals("since_id")) sinceId = Convert.ToInt64(value);
                    else if (name.ToLower().Equals("geocode")) geoCode = value;
                    else if (name.ToLower().Equals("show_user")) showUser = Convert.ToBoolean(value);
                    else if (name.ToLower().Equals("until")) until = Convert.ToDateTime(value);
                    else if (name.ToLower().Equals("result_type")) resultType = value;
                }
                                
                var tokens = CreateOAuthTokens(binder);
                var options = new Twitterizer.SearchOptions();

                #region Filling options
                if (!string.IsNullOrWhiteSpace(lang))
                    options.lang = lang;
                if (!string.IsNullOrWhiteSpace(locale))
                    options.locale = locale;
                // A number's ToString is never whitespace, so count is always set, to 0 when rpp
                // was not given; since_id is likewise always set, to 0 by default.
                if (!string.IsNullOrWhiteSpace(rpp.ToString()))
                    options.count = rpp;
                if (!string.IsNullOrWhiteSpace(sinceId.ToString()))
                    options.since_id = sinceId;
                if (!string.IsNullOrWhiteSpace(geoCode))
                    options.geocode = geoCode;
                // DateTime.MinValue also prints as a non-empty string, so until is always set, to
                // MinValue when no until parameter was given.
                if (!string.IsNullOrWhiteSpace(until.ToString()))
                    options.until = until;
                if (!string.IsNullOrWhiteSpace(resultType))
                {
                    SearchOptionsResultType result;
                    // Parsing ignores case. An unrecognized text makes TryParse return false and
                    // leaves result at the enum's zero value, which is still assigned.
                    Enum.TryParse<SearchOptionsResultType>(resultType, true, out result);
                    options.result_type = result;
                }
                #endregion Fillin options

                // The query is sent exactly as bound; it is not put through Evaluate like the
                // parameters.
                var response = TwitterSearch.Search(tokens, query, options);
                // Any failure while parsing or filling the dataset is turned into the error for
                // the response Result; with a Success Result the failure itself fails the step.
                try
                {
                    var js = new JavaScriptSerializer();
                    if (response.Result == RequestResult.Success && !string.IsNullOrEmpty(response.Content))
                    {
                        // Deserialization errors on malformed content are handled by the inner
                        // catch below.
                        var rslt = js.Deserialize<SearchQueryResult>(response.Content);

                        // Progress reaches 60 only on this path; the other paths jump from 30
                        // straight to 90.
                        Progress = 60;

                        if (response != null && !string.IsNullOrEmpty(rDataset))
                        {
                            // The columns line up with the CreateRow arguments in order: ToUser is
                            // filled from in_reply_to_user_id, and ID is filled from the author's
                            // id, not from the status id.
                            DataSet ds = new DataSet(new[] { "Created", "ID", "FromUser", "ToUser", "Source", "Text" });

                            if (!string.IsNullOrEmpty(response.Content) && rslt!=null)
                            {
                                // Throws if statuses or a user entry is missing; the inner catch
                                // passes that on.
                                foreach (var s in rslt.statuses)
                                    ds.Rows.Add(ds.CreateRow(s.created_at, s.user.id, s.user.screen_name, s.in_reply_to_user_id, s.source, s.text));
                            }

                            // If deserialization gave null, the dataset is still created, with its
                            // six columns and no rows.
                            CreateDataset(rDataset, ds);
                        }
                    }
                    else if (response.Result == RequestResult.Success && string.IsNullOrEmpty(response.Content))
                    {
                        if (!string.IsNullOrEmpty(rDataset))
                        {
                            // Success with no content behaves like an empty result: a
                            // single-column dataset and a log entry.
                            DataSet empty = new DataSet(new[] { "ID" });
                            CreateDataset(rDataset, empty);
                        }
                        Log(R.ActivityResultEmpty);
                    }
                }
                catch
                {
                    GetException(response.Result, new ErrorArgs());
                    // If GetException does not throw, the original exception is rethrown, and the
                    // outer catch reports it as TwitterFailed unless it is a BelveNexException.
                    throw;
                }
                // A failed search (a refused token) skips both branches above; its result goes to
                // GetException too.
                GetException(response.Result, new ErrorArgs());
            }
            catch (BelveNexException)
            {
                throw;
            }
            catch (Exception ex)
            {
                // Failures outside the inner block, such as a parameter conversion, are wrapped
                // here with their message.
                throw new ActivityException(TwitterErrors.TwitterFailed, string.Format(R.ErrorTwitterFailed_f, ex.Message));
            }
            Progress = 90;
        }
    }
}
