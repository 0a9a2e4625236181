/*
 * Creates a named HTTP session from the binder's settings, including the base URL and OAuth
 * configuration. For OAuth 2.0 web-app authentication, it initialises a client up front and keeps
 * the resulting OAuth2 response. The finished construct is stored under the session name, where
 * other activities can fetch it.
 */
namespace BelveNex.Plugins.Network.Runtime.Activities.Http
{
    using System.Net.Http;

    using BelveNex.Plugins.Network;
    using BelveNex.Plugins.Network.Activities.Http;
    using BelveNex.Plugins.Network.Binders.Http;
    using BelveNex.Plugins.Network.Http;
    using BelveNex.Plugins.Network.Actions;
    using BelveNex.Plugins.Network.Constructs;
    using BelveNex.Plugins.Runtime;
    using BelveNex.Resources.Plugins.Network;

    [ActivityRuntime(
         Executes = typeof(DefineActivity
             ))]
    public class DefineRuntime : HttpRuntime
    {
        protected override void ExecuteStep(ExecuteArgs args)
        {
            DefineBinder binder = args.Binder as DefineBinder;

            string sessionName = args.SessionName;

            this.Progress = 30;

            this.Log(R.ActivityRunningHTTPDefine, sessionName);

            var construct = this.GetHttpConstruct(binder);
            // BaseUrl and OAuthConstruct are assigned before the authentication check, so the
            // client built below is created with them.
            construct.BaseUrl = binder.RBaseUrl;
            construct.OAuthConstruct = binder.ROAuthConstruct;

            if (construct.AuthenticationType == AuthenticationType.OAuth20WebApp)
            {
                BelveNex.Plugins.Network.Http.HttpClient client = new BelveNex.Plugins.Network.Http.HttpClient(construct);

                ThreadExecution.Execute(() =>
                {
                    client.Init();
                    this.Progress = 60;
                }, this);

                // Copied after Execute returns, so the stored session carries the OAuth2 response
                // obtained during Init.
                construct.OAuth2Response = client.serverConstruct.OAuth2Response;
            }

            this.Progress = 60;

            // PatchRuntime and ClearRuntime later look up this construct by the same session name.
            this.AddSession(sessionName, construct, false);
            this.Progress = 90;
        }
    }
}
