/*
 * Shared base for the Twitter activity runtimes. It builds OAuth tokens and an optional proxy from
 * a binder, and it expands an IDs response into full user records by looking them up in batches of
 * 100. It turns statuses, direct messages and users into named datasets with fixed column lists.
 * It also maps a request result to the matching ActivityException. Each dataset builder does
 * nothing when the dataset name is empty. Otherwise it always calls CreateDataset, even when there
 * are no rows. The subclasses call CreateOAuthTokens first, then a request, then a dataset
 * builder, and GetException last.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using BelveNex.Plugins.Network.Actions;
using BelveNex.Plugins.Network.Binders.Twitter;
using BelveNex.Plugins.Runtime;
using BelveNex.Plugins.Types;
using BelveNex.Resources.Plugins.Network;
using DataSet = BelveNex.Plugins.Types.DataSet;

namespace BelveNex.Plugins.Network.Runtime.Activities.Twitter
{
    /// <summary>
    /// Subclasses override ExecuteStep and use these protected helpers; the status row writers are
    /// private statics.
    /// </summary>
    public abstract class TwitterRuntime : ActivityRuntime 
    {
        /// <summary>
        /// Builds tokens that carry the binder's access token and secret, the consumer key pair,
        /// the SSL flag and the proxy.
        /// </summary>
        protected Twitterizer.OAuthTokens CreateOAuthTokens(TwitterControlBinder binder)
        {
            WebProxy proxy = null;
            // A proxy is built only for the Custom proxy type; for any other type Proxy stays
            // null.
            if (binder.ProxyType == Actions.SlimProxyType.Custom)
            {
                int port;
                // An unparseable or empty port leaves port at 0, because TryParse writes 0 on
                // failure and its result is ignored.
                int.TryParse(binder.ProxyPort, out port);
                proxy = new WebProxy(binder.ProxyServer, port);
                // Credentials are attached only when both user name and password are non-empty.
                if (!string.IsNullOrEmpty(binder.ProxyUser) && !string.IsNullOrEmpty(binder.ProxyPassword))
                {
                    proxy.Credentials = new NetworkCredential(binder.ProxyUser, binder.ProxyPassword);
                }
            }

            var tokens = new Twitterizer.OAuthTokens();
            tokens.AccessToken = binder.AccessToken;
            tokens.AccessTokenSecret = binder.SecretToken;

            // Both consumer key and consumer secret must be set to be used; if either is empty,
            // both fall back to the fixed literal strings below.
            if (!string.IsNullOrEmpty(binder.ConsumerKey) && !string.IsNullOrEmpty(binder.ConsumerSecret))
            {
                tokens.ConsumerKey = binder.ConsumerKey;
                tokens.ConsumerSecret = binder.ConsumerSecret;
            }
            else
            {
                tokens.ConsumerKey = "YOUR_CONSUMER_KEY";
                tokens.ConsumerSecret = "YOUR_CONSUMER_SECRET";
            }

            tokens.Proxy = proxy;
            tokens.EnableSSL = binder.bEnableSsl;

            return tokens;
        }
        /// <summary>
        /// Turns an IDs answer into the users' records. Lookup takes at most 100 IDs a call, so
        /// they are looked up 100 at a time and joined into one response; a failed IDs call
        /// answers no IDs.
        /// </summary>
        protected Twitterizer.TwitterResponse<Twitterizer.TwitterUserCollection> LookupUsers(Twitterizer.OAuthTokens tokens, Twitterizer.TwitterResponse<Twitterizer.TwitterIdCollection> idsResponse)
        {
            // A failed IDs call has no ResponseObject, so it yields an empty list.
            var ids = idsResponse.ResponseObject == null ? new List<decimal>() : idsResponse.ResponseObject.ToList();
            // The first lookup is always made, even with no IDs at all.
            var response = Twitterizer.TwitterUser.Lookup(tokens, new Twitterizer.LookupUsersOptions { UserIds = new Twitterizer.TwitterIdCollection(ids.Take(100)) });
            // With 250 IDs the first call covers 0–99, i=100 covers 100–199, i=200 covers 200–249,
            // and i=300 ends the loop. The loop also stops once response is no longer Success.
            for (int i = 100; i < ids.Count && response.Result == Twitterizer.RequestResult.Success; i += 100)
            {
                var more = Twitterizer.TwitterUser.Lookup(tokens, new Twitterizer.LookupUsersOptions { UserIds = new Twitterizer.TwitterIdCollection(ids.Skip(i).Take(100)) });
                if (more.Result == Twitterizer.RequestResult.Success)
                    response.ResponseObject.AddRange(more.ResponseObject);
                else
                    response = more;
            }
            return response;
        }
        //**************************************************************************
        protected void CreateStatusDataset(string datasetName, Twitterizer.TwitterResponse<Twitterizer.TwitterStatus> tStatus)
        {
            if (!string.IsNullOrEmpty(datasetName))
            {
                var resultDataset = new DataSet(new[] { "Created", "ID", "InReplyToStatusID", "InReplyToUserID", "InReplyToScreenName", "IsFavorited","IsTruncated", "Source", "RetweetedStatus", "Text", "TwitterUser" });
                if (tStatus != null && tStatus.Result == Twitterizer.RequestResult.Success)
                {
                    AddStatusMessage(tStatus, resultDataset);
                }
                else
                {
                    Log(R.ActivityResultEmpty);
                }

                CreateDataset(datasetName, resultDataset);
            }
        }

        /// <summary>
        /// Overload for a bare status; a null status gives a header-only dataset without logging.
        /// </summary>
        protected void CreateStatusDataset(string datasetName, Twitterizer.TwitterStatus tStatus)
        {
            if (!string.IsNullOrEmpty(datasetName))
            {
                var resultDataset = new DataSet(new[] { "Created", "ID", "InReplyToStatusID", "InReplyToUserID", "InReplyToScreenName", "IsFavorited", "IsTruncated", "Source", "RetweetedStatus", "Text", "TwitterUser" });
                if (tStatus != null)
                {
                    AddStatusMessage(tStatus, resultDataset);
                }

                CreateDataset(datasetName, resultDataset);
            }
        }

        /// <summary>
        /// One row per status in the collection, using the same 11 columns as the single-status
        /// builders.
        /// </summary>
        protected void CreateStatusCollectionDataset(string datasetName, Twitterizer.TwitterResponse<Twitterizer.TwitterStatusCollection> tStatusCollection)
        {
            if (!string.IsNullOrEmpty(datasetName))
            {
                var resultDataset = new DataSet(new[] { "Created", "ID", "InReplyToStatusID", "InReplyToUserID", "InReplyToScreenName", "IsFavorited", "IsTruncated", "Source", "RetweetedStatus", "Text", "TwitterUser" });
                
                if (tStatusCollection != null)
                {
                    foreach (Twitterizer.TwitterStatus status in tStatusCollection.ResponseObject)
                    {
                        AddStatusMessage(status, resultDataset);
                    }
                }

                CreateDataset(datasetName, resultDataset);
            }
        }

        /// <summary>
        /// Five columns; each row's values come from AddDirectMessageMessage in the same order.
        /// </summary>
        protected void CreateDirectMessageCollectionDataset(string datasetName, Twitterizer.TwitterResponse<Twitterizer.TwitterDirectMessageCollection> tDirectMessageCollection)
        {
            if (!string.IsNullOrEmpty(datasetName))
            {
                var resultDataset = new DataSet(new[] { "Created", "ID", "Recipient", "Sender", "Text" });

                // An empty collection or a failed request (no collection) logs the empty result
                // but still creates a dataset with headers only.
                if (tDirectMessageCollection != null && tDirectMessageCollection.ResponseObject != null && tDirectMessageCollection.ResponseObject.Count > 0)
                {
                    foreach (Twitterizer.TwitterDirectMessage message in tDirectMessageCollection.ResponseObject)
                    {
                        AddDirectMessageMessage(message, resultDataset);   
                    }
                }
                else
                {
                    Log(R.ActivityResultEmpty);
                }

                CreateDataset(datasetName, resultDataset);
            }
            
        }

        /// <summary>
        /// Single-message version of the direct message dataset, with the same five columns.
        /// </summary>
        protected void CreateDirectMessageDataset(string datasetName, Twitterizer.TwitterResponse<Twitterizer.TwitterDirectMessage> tDirectMessage)
        {
            if (!string.IsNullOrEmpty(datasetName))
            {
                var resultDataset = new DataSet(new[] { "Created", "ID", "Recipient", "Sender", "Text" });

                // A failed request has no message, so its dataset stays empty.
                if (tDirectMessage != null && tDirectMessage.ResponseObject != null)
                {
                    AddDirectMessageMessage(tDirectMessage.ResponseObject, resultDataset);
                }

                CreateDataset(datasetName, resultDataset);
            }

        }

        /// <summary>
        /// Values are positional and must stay in the same order as the five column names. The
        /// creation date is converted to local time.
        /// </summary>
        private void AddDirectMessageMessage(Twitterizer.TwitterDirectMessage tDirectMessage, DataSet resultDataset)
        {
            resultDataset.Rows.Add(resultDataset.CreateRow(
                   tDirectMessage.CreatedDate.ToLocalTime(),
                   tDirectMessage.Id,
                   tDirectMessage.Recipient,
                   tDirectMessage.Sender,
                   tDirectMessage.Text
                   ));
        }

        /// <summary>
        /// Seventeen columns, one row per user, with values passed in column order.
        /// </summary>
        protected void CreateUserCollectionDataset(string datasetName, Twitterizer.TwitterResponse<Twitterizer.TwitterUserCollection> tUserCollection)
        {
            if (!string.IsNullOrEmpty(datasetName))
            {
                var resultDataset = new DataSet(new[] { "UserName", "ScreenName", "ID", "Status", "Description","Friends", "Followers", "Statuses", "Favorites","Location","IsProtected", "IsGeoEnabled"
                                , "ReceiveNotifications","Language","TimeZone","Website","ProfileImageLocation"
                });

                if (tUserCollection != null)
                {
                    string status;
                    foreach (var user in tUserCollection.ResponseObject)
                    {
                        // Reset for each user so a user without a status never inherits the
                        // previous user's text.
                        status = string.Empty;
                        if (user.Status != null)
                            status = user.Status.Text;

                        resultDataset.Rows.Add(resultDataset.CreateRow(
                            user.Name
                            , user.ScreenName
                            , user.Id
                            , status
                            , user.Description
                            , user.NumberOfFriends
                            , user.NumberOfFollowers
                            , user.NumberOfStatuses
                            , user.NumberOfFavorites
                            , user.Location
                            , user.IsProtected
                            , user.IsGeoEnabled
                            , user.DoesReceiveNotifications
                            , user.Language
                            , user.TimeZone
                            , user.Website
                            , user.ProfileImageLocation
                        ));
                    }
                }
         
                CreateDataset(datasetName, resultDataset);
            }
        }

        /// <summary>
        /// Optional fields that are null become empty strings, and a retweet is shown by its text.
        /// The 11 values are passed in the status column order, ending with the author's name.
        /// </summary>
        static void AddStatusMessage(Twitterizer.TwitterResponse<Twitterizer.TwitterStatus> tStatus, DataSet resultDataset)
        {
            string source = string.Empty;
            string inReplyToStatusID = string.Empty;
            string inReplyToUserID = string.Empty;
            string inReplyToScreenName = string.Empty;
            string retweetedStatus = string.Empty;

            if (tStatus.ResponseObject.Source != null)
                source = tStatus.ResponseObject.Source;
            if (tStatus.ResponseObject.InReplyToStatusId != null)
                inReplyToStatusID = tStatus.ResponseObject.InReplyToStatusId.ToString();
            if (tStatus.ResponseObject.InReplyToUserId != null)
                inReplyToUserID = tStatus.ResponseObject.InReplyToUserId.ToString();
            if (tStatus.ResponseObject.InReplyToScreenName != null)
                inReplyToScreenName = tStatus.ResponseObject.InReplyToScreenName.ToString();
            if (tStatus.ResponseObject.RetweetedStatus != null)
                retweetedStatus = tStatus.ResponseObject.RetweetedStatus.Text;

            resultDataset.Rows.Add(resultDataset.CreateRow(
                                tStatus.ResponseObject.CreatedDate.ToLocalTime(),
                                tStatus.ResponseObject.Id,
                                inReplyToStatusID,
                                inReplyToUserID,
                                inReplyToScreenName,
                                tStatus.ResponseObject.IsFavorited,
                                tStatus.ResponseObject.IsTruncated,
                                source,
                                retweetedStatus,
                                tStatus.ResponseObject.Text,
                                tStatus.ResponseObject.User.Name
                                ));
        }

        /// <summary>
        /// Same row layout as the response overload, read straight from the status.
        /// </summary>
        static void AddStatusMessage(Twitterizer.TwitterStatus tStatus, DataSet resultDataset)
        {
            string source = string.Empty;
            string inReplyToStatusID = string.Empty;
            string inReplyToUserID = string.Empty;
            string inReplyToScreenName = string.Empty;
            string retweetedStatus = string.Empty;

            if (tStatus.Source != null)
                source = tStatus.Source;
            if (tStatus.InReplyToStatusId != null)
                inReplyToStatusID = tStatus.InReplyToStatusId.ToString();
            if (tStatus.InReplyToUserId != null)
                inReplyToUserID = tStatus.InReplyToUserId.ToString();
            if (tStatus.InReplyToScreenName != null)
                inReplyToScreenName = tStatus.InReplyToScreenName.ToString();
            if (tStatus.RetweetedStatus != null)
                retweetedStatus = tStatus.RetweetedStatus.Text;

            resultDataset.Rows.Add(resultDataset.CreateRow(
                                tStatus.CreatedDate.ToLocalTime(),
                                tStatus.Id,
                                inReplyToStatusID,
                                inReplyToUserID,
                                inReplyToScreenName,
                                tStatus.IsFavorited,
                                tStatus.IsTruncated,
                                source,
                                retweetedStatus,
                                tStatus.Text,
                                tStatus.User.Name
                                ));
        }

        /// <summary>
        /// Maps only three cases and raises nothing for any other result. Unauthorized gives
        /// AccessDenied. FileNotFound with a StatusId gives FailedToFindStatus, which takes
        /// priority over the user. FileNotFound with only a User gives FailedToFindUser. Each
        /// exception is thrown inside a delegate passed to Muffle.
        /// </summary>
        protected void GetException(Twitterizer.RequestResult result, ErrorArgs arg)
        {
            if (result == Twitterizer.RequestResult.Unauthorized)
            {
                Muffle(delegate
                {
                    throw new ActivityException(TwitterErrors.AccessDenied, R.ErrorUnauthorizedAccess);
                });
            }
            else if (result == Twitterizer.RequestResult.FileNotFound && !string.IsNullOrEmpty(arg.StatusId))
            {
                Muffle(delegate
                {
                    throw new ActivityException(TwitterErrors.FailedToFindStatus, string.Format(R.ErrorStatusNotFound_f, arg.StatusId));
                });
            }
            else if (result == Twitterizer.RequestResult.FileNotFound && !string.IsNullOrEmpty(arg.User))
            {
                Muffle(delegate
                {
                    throw new ActivityException(TwitterErrors.FailedToFindUser, string.Format(R.ErrorUserNotFound_f, arg.User));
                });
            }
        }
    }
}
