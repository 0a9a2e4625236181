using System;
using System.IO;
using System.Net.Sockets;
using System.Security;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using BelveNex.Plugins.Network.Constructs;
using BelveNex.Resources.Plugins.Network;

namespace BelveNex.Plugins.Core
{
    /// <summary>
    /// A small XMPP (Jabber) client over TCP: opens the stream, signs in with SASL PLAIN, binds a
    /// resource, waits the message's delay, sends it as a chat message and closes the stream.
    /// </summary>
    public class JabberClient : MessageClient
    {
        private const string Features = "<stream:features[^>]*/>|<stream:features.*?</stream:features>";

        private readonly MsgConstruct message;
        private readonly string server;
        private readonly int port;
        private readonly StringBuilder received = new StringBuilder();
        private readonly Decoder decoder = Encoding.UTF8.GetDecoder();
        private NetworkStream stream;

        /// <param name="server">The server to connect to; null for the account's domain.</param>
        public JabberClient(MsgConstruct message, string server, int port)
        {
            this.message = message;
            this.server = server;
            this.port = port;
        }

        public override void SendMessage()
        {
            Match account = Regex.Match(message.Account ?? string.Empty, "^([^@/]+)@([^@/]+)(/.*)?$");
            if (!account.Success)
            {
                throw new FormatException(string.Format(R.ErrorSendIMAccount_f, message.Account));
            }
            string user = account.Groups[1].Value;
            string domain = account.Groups[2].Value;

            using (TcpClient client = new TcpClient())
            {
                client.ReceiveTimeout = 30000;
                client.SendTimeout = 30000;
                client.Connect(server ?? domain, port);
                stream = client.GetStream();

                if (!OpenStream(domain).Contains(">PLAIN<"))
                {
                    throw new InvalidOperationException(R.ErrorSendIMNoPlainAuth);
                }
                byte[] credentials = Encoding.UTF8.GetBytes("\0" + user + "\0" + message.Password);
                Write("<auth xmlns='urn:ietf:params:xml:ns:xmpp-sasl' mechanism='PLAIN'>"
                    + Convert.ToBase64String(credentials) + "</auth>");
                string answer = Read("<(success|failure)[^>]*/>|<(success|failure).*?</(success|failure)>");
                if (!answer.StartsWith("<success", StringComparison.Ordinal))
                {
                    Match condition = Regex.Match(answer, "<failure[^>]*>\\s*<([\\w-]+)");
                    throw new InvalidOperationException(string.Format(R.ErrorSendIMSignInRefused_f,
                        condition.Success ? condition.Groups[1].Value : "failure"));
                }

                OpenStream(domain);
                Write("<iq type='set' id='bind'><bind xmlns='urn:ietf:params:xml:ns:xmpp-bind'>"
                    + "<resource>BelveNex</resource></bind></iq>");
                if (!Regex.IsMatch(Read("<iq[^>]*/>|<iq.*?</iq>"), "^<iq[^>]*type=['\"]result['\"]"))
                {
                    throw new InvalidOperationException(R.ErrorSendIMBindFailed);
                }

                Thread.Sleep(TimeSpan.FromSeconds(message.Delay));
                Write(string.Format("<message to='{0}' type='chat'><body>{1}</body></message>",
                    SecurityElement.Escape(message.To), SecurityElement.Escape(message.Message ?? string.Empty)));

                // The server handles stanzas in turn, and may drop those still waiting when the
                // stream closes: the answer to a ping tells that the message was handled.
                Write("<iq type='get' id='ping'><ping xmlns='urn:xmpp:ping'/></iq>");
                Read("<iq[^>]*/>|<iq.*?</iq>");
                Write("</stream:stream>");
                Read("</stream:stream>");
            }
        }

        /// <summary>Opens (or, after the sign-in, restarts) the stream; returns its features.</summary>
        private string OpenStream(string domain)
        {
            Write("<?xml version='1.0'?><stream:stream to='" + SecurityElement.Escape(domain)
                + "' xmlns='jabber:client' xmlns:stream='http://etherx.jabber.org/streams' version='1.0'>");
            return Read(Features);
        }

        private void Write(string xml)
        {
            byte[] data = Encoding.UTF8.GetBytes(xml);
            stream.Write(data, 0, data.Length);
        }

        /// <summary>
        /// Reads until what the server sent matches the pattern; returns the match and drops all
        /// received up to its end.
        /// </summary>
        private string Read(string pattern)
        {
            byte[] buffer = new byte[4096];
            while (true)
            {
                Match match = Regex.Match(received.ToString(), pattern, RegexOptions.Singleline);
                if (match.Success)
                {
                    received.Remove(0, match.Index + match.Length);
                    return match.Value;
                }
                int count = stream.Read(buffer, 0, buffer.Length);
                if (count == 0)
                {
                    throw new IOException(R.ErrorSendIMConnectionClosed);
                }
                char[] chars = new char[decoder.GetCharCount(buffer, 0, count)];
                decoder.GetChars(buffer, 0, count, chars, 0);
                received.Append(chars);
            }
        }
    }
}
