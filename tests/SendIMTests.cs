/*
 * Sends instant messages through the SendIM step to a Jabber server found through JABBER_SERVER
 * and JABBER_PORT. Step is a template filled with the password, the message and the port-check
 * flag. One test reads the delivery back over a raw XMPP stream in SignInAndReceive; the others
 * check the outcome for a bad password, an abort and a closed port.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using BelveNex.Plugins.Network.Actions;
using BelveNex.Plugins.Runtime;
using Xunit;

namespace Tests
{
    /// <summary>Send IM against prosody, which tests/run.sh starts (JABBER_SERVER, JABBER_PORT).</summary>
    public class SendIMTests
    {
        private const string Step = "<SendIM.SendIM SERVICETYPE='Jabber' USERNAME='alice@localhost' PASSWORD='{0}'"
            + " TO='bob@localhost' MESSAGE='{1}' DELAY='0' ISCHECKPORT='{2}' />";

        [Fact]
        public void MessageReachesTheRecipient()
        {
            // XElement.Parse turns &amp; in the attribute into a bare &, and XMPP escapes it again
            // in the body, so the received XML holds &amp;. The Guid makes the expected text
            // unique to this run.
            string text = "Hello Bob &amp; " + Guid.NewGuid();
            new Task().Run(string.Format(Step, "alicepass", text, "true"));
            Assert.Contains("<body>" + text + "</body>", SignInAndReceive("bob", "bobpass"));
        }

        [Fact]
        public void WrongPasswordEndsInSendError()
        {
            ActivityException e = Assert.Throws<ActivityException>(() =>
                new Task().Run(string.Format(Step, "wrong", "x", "true")));
            Assert.Equal(SendIMError.SendMsgError, e.Code);
            // not-authorized is the XMPP SASL failure condition for bad credentials, and it has to
            // reach the exception message.
            Assert.Contains("not-authorized", e.Message);
        }

        [Fact]
        public void AbortDuringTheSendEndsInAbort()
        {
            Task task = new Task();
            // The abort comes once the client has signed in and waits out the delay.
            new System.Threading.Thread(() => { System.Threading.Thread.Sleep(2500); task.Runtime.IsAborting = true; }).Start();
            // The thread sets the runtime's abort flag after 2500 ms. DELAY goes from 0 to 5 so
            // that the step is still running when the flag is set.
            Assert.Throws<AmAbortException>(() => task.Run(string.Format(Step, "alicepass", "x", "false").Replace("DELAY='0'", "DELAY='5'")));
        }

        [Fact]
        public void ClosedPortFailsTheCheckBeforeSignInElseTheSend()
        {
            string port = Environment.GetEnvironmentVariable("JABBER_PORT");
            // Binding to port 0 lets the system pick a free port, and stopping the listener leaves
            // nothing listening on it.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Environment.SetEnvironmentVariable("JABBER_PORT", ((IPEndPoint)listener.LocalEndpoint).Port.ToString());
            listener.Stop();
            try
            {
                // With ISCHECKPORT true, the closed port is caught as PortBlocked; with false, the
                // failed connection surfaces as SendMsgError.
                ActivityException e = Assert.Throws<ActivityException>(() =>
                    new Task().Run(string.Format(Step, "alicepass", "x", "true")));
                Assert.Equal(SendIMError.PortBlocked, e.Code);
                e = Assert.Throws<ActivityException>(() =>
                    new Task().Run(string.Format(Step, "alicepass", "x", "false")));
                Assert.Equal(SendIMError.SendMsgError, e.Code);
            }
            finally
            {
                // JABBER_PORT is process-wide and SignInAndReceive reads it, so the old value must
                // be restored even when an assertion fails.
                Environment.SetEnvironmentVariable("JABBER_PORT", port);
            }
        }

        /// <summary>Signs in as a second client, comes online and returns the first message it gets.</summary>
        private static string SignInAndReceive(string user, string password)
        {
            using (TcpClient client = new TcpClient(Environment.GetEnvironmentVariable("JABBER_SERVER"),
                int.Parse(Environment.GetEnvironmentVariable("JABBER_PORT"))))
            {
                NetworkStream stream = client.GetStream();
                // Reads time out after 10 seconds, so a missing reply fails the test rather than
                // blocking it.
                stream.ReadTimeout = 10000;
                StringBuilder received = new StringBuilder();
                Func<string, string, string> talk = (xml, end) =>
                {
                    byte[] data = Encoding.UTF8.GetBytes(xml);
                    stream.Write(data, 0, data.Length);
                    byte[] buffer = new byte[4096];
                    // Reads until the gathered text contains the end marker, then returns all of
                    // it and clears the buffer for the next exchange.
                    while (!received.ToString().Contains(end))
                        received.Append(Encoding.UTF8.GetString(buffer, 0, stream.Read(buffer, 0, buffer.Length)));
                    string text = received.ToString();
                    received.Clear();
                    return text;
                };
                string open = "<stream:stream to='localhost' xmlns='jabber:client' xmlns:stream='http://etherx.jabber.org/streams' version='1.0'>";
                talk(open, "</stream:features>");
                talk("<auth xmlns='urn:ietf:params:xml:ns:xmpp-sasl' mechanism='PLAIN'>"
                    + Convert.ToBase64String(Encoding.UTF8.GetBytes("\0" + user + "\0" + password)) + "</auth>", "<success");
                // XMPP requires the stream to be opened again after SASL succeeds, before the
                // resource can be bound.
                talk(open, "</stream:features>");
                talk("<iq type='set' id='b'><bind xmlns='urn:ietf:params:xml:ns:xmpp-bind'/></iq>", "</iq>");
                // Presence makes the session available, and the text returned runs up to the first
                // closing message tag.
                return talk("<presence/>", "</message>");
            }
        }
    }
}
