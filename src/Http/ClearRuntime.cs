/*
 * Ends an HTTP session. If RemovePersist is set, it first deletes the persisted OAuth token file
 * for that session from the product's app-data folder. It then logs and removes the session by
 * name. If any step of the token cleanup fails, the activity stops with a PersistFailed error
 * before the session is removed.
 */
namespace BelveNex.Plugins.Network.Runtime.Activities.Http
{
    using System;
    using System.IO;

    using BelveNex.Plugins.Network;
    using BelveNex.Plugins.Network.Activities.Http;
    using BelveNex.Plugins.Network.Actions;
    using BelveNex.Plugins.Network.Binders.Http;
    using BelveNex.Plugins.Network.Constructs;
    using BelveNex.Plugins.Runtime;
    using BelveNex.Resources.Plugins.Network;
    using BelveNex.Utilities.v11;

    [ActivityRuntime(
         Executes = typeof(ClearActivity
             ))]
    public class ClearRuntime : ActivityRuntime
    {
        protected override void ExecuteStep(ExecuteArgs args)
        {
            ClearBinder binder = args.Binder as ClearBinder;
            string sessionName = args.SessionName;

            this.Progress = 30;

            // Token cleanup runs only when RemovePersist is set. Otherwise the session is removed
            // without touching disk.
            if (binder.RemovePersist)
            {
                //Remove Token
                try
                {
                    HttpConstruct httpConstruct = (HttpConstruct)this.GetSession(sessionName);

                    // A token file exists only for a persisted token with a non-blank Guid. For
                    // example, Guid abc maps to HTTPActionToken/abc.txt inside the app-data
                    // folder.
                    if (httpConstruct.OAuthConstruct.IsPersist && !string.IsNullOrWhiteSpace(httpConstruct.OAuthConstruct.Guid))
                    {
                        string cacheDirectory = Path.Combine(InfoManager.GetProductAppDataFolder(), "HTTPActionToken");
                        string fileName = httpConstruct.OAuthConstruct.Guid + ".txt";
                        cacheDirectory = Path.Combine(cacheDirectory, fileName);

                        this.Progress = 60;

                        this.Log(R.ActivityHTTPEndSessionRemovingPersist);

                        // The existence check turns a missing file into a no-op rather than a
                        // failure.
                        if (File.Exists(cacheDirectory))
                        {
                            File.Delete(cacheDirectory);
                        }
                    }
                }
                catch (Exception e)
                {
                    // Any failure in this block, including a session that is not an HttpConstruct,
                    // is rethrown with its original message. Because of that, RemoveSession below
                    // is never reached.
                    throw new ActivityException(HttpError.PersistFailed, R.ErrorHttpFailed_f, e.Message);
                }
            }

            this.Log(R.ActivityRunningHTTPEndSession, sessionName);

            this.RemoveSession(sessionName);

            this.Progress = 90;
        }

    }
}
