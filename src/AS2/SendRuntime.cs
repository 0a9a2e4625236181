/*
 * Sends an AS2 message to a URL through AS2Client.SendMessage, passing the binder's receipt target
 * and a connection construct. The proxy and authentication settings are assembled before the try,
 * so only client creation and the send itself are reported as an AS2Failed ActivityException.
 */
namespace BelveNex.Plugins.Network.Runtime.Activities.AS2
{
    using System;
    using BelveNex.Plugins.Network;
    using BelveNex.Plugins.Network.AS2;
    using BelveNex.Plugins.Network.Binders.AS2;
    using BelveNex.Plugins.Network.Constructs;
    using BelveNex.Plugins.Runtime;
    using Utilities.v10;

    [ActivityRuntime(Executes = typeof(BelveNex.Plugins.Network.Activities.AS2.SendActivity))]
    public class SendRuntime : ActivityRuntime
    {
        protected override void ExecuteStep(ExecuteArgs args)
        {
            SendBinder binder = args.Binder as SendBinder;

            Log(Resources.Plugins.Network.R.ActivityRunningAS2Send, binder.RAS2Message, binder.RUrl, binder.RAS2Receipt);

            ProxyConstruct proxy = new ProxyConstruct();
            proxy.Type = binder.ProxyType;
            // ProxyDefault copies the server, port and credentials from DefaultSettings. It also
            // replaces the type with the default proxy's own type, converted through its string
            // name to Actions.ProxyType, with ProxyNoProxy passed as the default value.
            if(proxy.Type == Actions.ProxyType.ProxyDefault)
            {
                proxy.Server = DefaultSettings.Proxy.Hostname;
                proxy.Port = DefaultSettings.Proxy.Port;
                proxy.Username = DefaultSettings.Proxy.Username;
                proxy.Password = DefaultSettings.Proxy.Password;
                proxy.Type = DefaultSettings.Proxy.Type.ToString().StringToEnum<Actions.ProxyType>(Actions.ProxyType.ProxyNoProxy);
            }
            else if (proxy.Type != Actions.ProxyType.ProxyNoProxy)
            {
                proxy.Server = binder.RProxyServer;
                proxy.Port = binder.RProxyPort;
                proxy.Username = binder.ProxyUsername;
                proxy.Password = binder.ProxyPassword;
            }
            AS2Construct construct = new AS2Construct();
            construct.AuthenticationType = binder.AuthType;
            construct.Username = binder.Username;
            construct.Password = binder.Password;
            construct.Timeout = binder.RTimeout;
            construct.UserAgent = binder.UserAgent;
            construct.IgnoreServerCertificate = binder.IgnoreInvalidCert;
            construct.Certificate = binder.Certificate;
            construct.Passphrase = binder.CertificatePassphrase;
            construct.Proxy = proxy;
            Progress = 30;
            try
            {
                Progress = 60;
                AS2Client client = new AS2Client();
                client.SendMessage(binder.Url, binder.AS2Message, binder.AS2Receipt, construct);
                Progress = 80;
            }
            catch (Exception e)
            {
                // Any exception from creating the client or sending becomes AS2Failed and carries
                // only its message text.
                throw new ActivityException(Actions.AS2Error.AS2Failed, Resources.Plugins.Network.R.ErrorAS2Failed_f, e.Message);
            }
            Progress = 90;
        }
    }
}
