/*
 * Checks the Http jobs end to end. Each test gets its own recording server and temporary folder,
 * runs steps as markup through Task.Run, and compares what the server received with the variables,
 * datasets and files the jobs filled. The server answers every request with its method and path,
 * so a reply can be fed into a later step through %name% and checked on the server side. Fail runs
 * a single step that must throw ActivityException and returns its error code.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using BelveNex.Plugins.Network.Actions;
using BelveNex.Plugins.Network.Constructs;
using BelveNex.Plugins.Runtime;
using BelveNex.Stubs;
using Xunit;

namespace Tests
{
    public class HttpTests : IDisposable
    {
        private readonly HttpServer server = new HttpServer();
        /// <summary>
        /// A random name under the temp path keeps each test's files apart.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

        public HttpTests()
        {
            Directory.CreateDirectory(dir);
        }

        public void Dispose()
        {
            server.Dispose();
        }

        private string F(string name)
        {
            return Path.Combine(dir, name);
        }

        [Fact]
        public void GetSendsHeadersAndCookiesAndFillsVariableDatasetFileAndCookieFile()
        {
            Task task = new Task().Run("<Http.Get URL='" + server.Url + "a?q=1' RESULTVARIABLE='page' RESULTDATASET='ds' COOKIE='All' COOKIEFILE='" + F("c.txt") + "'>"
                + "<Header NAME='X-A' VALUE='1' /><Cookie NAME='k' VALUE='v' /></Http.Get>"
                + "<Http.Get URL='" + server.Url + "b' FILE='" + F("out.txt") + "' />");
            Assert.Equal("GET /a?q=1", task["page"]);
            Assert.Equal("1", server.Requests[0].Headers["X-A"]);
            Assert.Equal("k=v", server.Requests[0].Headers["Cookie"]);
            // Column 2 holds the reply body and column 4 the cookie value the server set.
            object[] row = task.Runtime.Datasets["ds"].Rows[0];
            Assert.Equal("GET /a?q=1", row[2]);
            Assert.Equal("sid=abc", row[4]);
            // The cookie file gets sid=abc from the server's Set-Cookie header.
            Assert.Contains("sid=abc", File.ReadAllText(F("c.txt")));
            Assert.Equal("GET /b", File.ReadAllText(F("out.txt")));
        }

        [Fact]
        public void PostSendsContentFormWithFileAndQueryString()
        {
            File.WriteAllText(F("up.txt"), "file body");
            Task task = new Task().Run("<Http.Post URL='" + server.Url + "c' TYPE='content' DATA='raw' CONTENTTYPE='text/plain' RESULTVARIABLE='r' />"
                + "<Http.Post URL='" + server.Url + "f' TYPE='nameValueFile' DATA='" + F("up.txt") + "' FILEFIELD='upload'><Field NAME='who' VALUE='%r%' /></Http.Post>"
                + "<Http.Post URL='" + server.Url + "q' TYPE='nameValueFile' QUERYSTRING='true'><Field NAME='a b' VALUE='c&amp;d' /></Http.Post>");
            Assert.Equal("raw", server.Requests[0].Body);
            Assert.Equal("text/plain", server.Requests[0].Headers["Content-Type"]);
            HttpServer.Received form = server.Requests[1];
            Assert.StartsWith("multipart/form-data", form.Headers["Content-Type"]);
            // %r% expands to the first post's reply, POST /c, which shows the steps ran in order.
            Assert.Contains("name=\"who\"\r\n\r\nPOST /c\r\n", form.Body);
            Assert.Contains("name=\"upload\"; filename=\"up.txt\"", form.Body);
            Assert.Contains("file body", form.Body);
            // With QUERYSTRING the fields go into the URL instead of the body. The space becomes
            // +, and the &, written &amp; in the markup, becomes %26.
            Assert.Equal("/q?a+b=c%26d", server.Last.Path);
            Assert.Equal("", server.Last.Body);
        }

        [Fact]
        public void PutSendsFileAndPatchSendsDataWithCredentials()
        {
            File.WriteAllText(F("put.txt"), "put body");
            Task task = new Task();
            // The variable is set before Run, so %f% expands to the file path.
            task.Runtime.Variables["f"] = F("put.txt");
            task.Run("<Http.Put URL='" + server.Url + "p' TYPE='fromFile' DATA='%f%' RESULTVARIABLE='r' />"
                + "<Http.Patch URL='" + server.Url + "x' DATA='%r%' AUTHENTICATION='Basic' USERNAME='u' PASSWORD='p' />");
            Assert.Equal("PUT /p", task["r"]);
            Assert.Equal("put body", server.Requests[0].Body);
            Assert.Equal("PATCH", server.Last.Method);
            Assert.Equal("PUT /p", server.Last.Body);
            // The Authorization value is compared whole; it is built from USERNAME and PASSWORD
            // under the Basic scheme.
            Assert.Equal("Basic dTpw", server.Last.Headers["Authorization"]);
            task.Run("<Http.Patch URL='" + server.Url + "y' TYPE='File' DATA='%f%' />");
            // TYPE='File' sends the file's contents rather than the DATA text itself.
            Assert.Equal("put body", server.Last.Body);
        }

        [Theory]
        [InlineData("Delete", "DELETE /d")]
        [InlineData("Head", "")]
        [InlineData("Options", "OPTIONS /d")]
        [InlineData("Trace", "TRACE /d")]
        public void BodilessMethodsReachServer(string job, string expected)
        {
            Task task = new Task().Run("<Http." + job + " URL='" + server.Url + "d' RESULTVARIABLE='r' />");
            Assert.Equal(job.ToUpperInvariant(), server.Last.Method);
            // HEAD gets an empty result because the server writes no body for it.
            Assert.Equal(expected, task["r"]);
        }

        [Fact]
        public void DefineThenPatchUsesSessionAndLeavesItUnchanged()
        {
            Task task = new Task().Run("<Http.Define SESSIONNAME='s' BASEURL='" + server.Url + "api'><Header NAME='X-S' VALUE='1' /></Http.Define>"
                + "<Http.Patch PROVIDER='Session' SESSIONNAME='s' URL='/i' DATA='d'><Header NAME='X-P' VALUE='2' /></Http.Patch>");
            // BASEURL has no trailing slash and URL starts with one, giving /api/i.
            Assert.Equal("/api/i", server.Last.Path);
            Assert.Equal("1", server.Last.Headers["X-S"]);
            Assert.Equal("2", server.Last.Headers["X-P"]);
            // The step's own header reaches the request but is not added to the session's headers.
            Assert.Null(((HttpConstruct)task.Runtime.Sessions["s"]).Headers["X-P"]);
            task.Run("<Http.Clear SESSIONNAME='s' />");
            Assert.False(task.Runtime.Sessions.ContainsKey("s"));
        }

        [Fact]
        public void SignInWithPersistenceSendsBearerAndClearRemovesToken()
        {
            // The folder four levels up from the test assembly is taken as the one holding stubs.
            string root = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(typeof(HttpTests).Assembly.Location), "../../../.."));
            Environment.SetEnvironmentVariable("BROWSER", Path.Combine(root, "stubs/browser.sh"));
            int port = HttpServer.FreePort();
            ProcessStartInfo start = new ProcessStartInfo("mono", Path.Combine(root, "stubs/OAuthServer/bin/Debug/net48/OAuthServer.exe") + " " + port)
            { UseShellExecute = false, RedirectStandardOutput = true };
            using (Process signIn = Process.Start(start))
            {
                try
                {
                    // Waits for the sign-in server's first output line before using its port.
                    signIn.StandardOutput.ReadLine();
                    string site = "http://127.0.0.1:" + port;
                    Task task = new Task().Run("<Http.Define SESSIONNAME='o' BASEURL='" + server.Url + "' AUTHENTICATION='OAuth20WebApp' CLIENTID='id'"
                        + " AUTHORIZATIONURL='" + site + "/authorize' TOKENURL='" + site + "/token' REDIRECTURL='http://127.0.0.1:" + HttpServer.FreePort() + "/cb'"
                        + " PERSIST='true' GUID='g1' /><Http.Patch PROVIDER='Session' SESSIONNAME='o' URL='z' DATA='d' />");
                    // The token issued at sign-in is recorded in tokens.txt. It must match both
                    // the Bearer header and the file persisted under the GUID.
                    string token = File.ReadAllText(StubsData.Folder("oauth", "tokens.txt")).Trim();
                    Assert.Equal("Bearer " + token, server.Last.Headers["Authorization"]);
                    string file = Path.Combine(Environment.GetEnvironmentVariable("BELVENEX_APPDATA"), "HTTPActionToken", "g1.txt");
                    Assert.Contains(token, File.ReadAllText(file));
                    task.Run("<Http.Clear SESSIONNAME='o' REMOVEPERSIST='true' />");
                    Assert.False(File.Exists(file));
                }
                finally
                {
                    // Kill runs even when an assertion fails, so the sign-in process does not
                    // outlive the test.
                    signIn.Kill();
                }
            }
        }

        [Fact]
        public void FailuresEndInTheirErrorCodes()
        {
            TcpListener silent = new TcpListener(IPAddress.Loopback, 0);
            silent.Start();
            try
            {
                string dead = "http://127.0.0.1:" + ((IPEndPoint)silent.LocalEndpoint).Port + "/";
                // The listener is started but never accepts, so no reply comes and TIMEOUT='1'
                // runs out.
                Assert.Equal(HttpError.TIMEOUT_EXCEEDED, Fail("<Http.Get URL='" + dead + "' TIMEOUT='1' />"));
            }
            finally
            {
                silent.Stop();
            }
            // Names under .invalid never resolve, so the request cannot connect.
            Assert.Equal(HttpError.COULD_NOT_CONNECT, Fail("<Http.Get URL='http://no-such-host.invalid/' />"));
            // The proxy points at a free port with nothing listening, which ends in the proxy
            // error instead of the connect error.
            Assert.Equal(HttpError.BAD_PROXY_SETTINGS, Fail("<Http.Get URL='http://no-such-host.invalid/' PROXYTYPE='Custom' PROXYSERVER='127.0.0.1' PROXYPORT='"
                + HttpServer.FreePort() + "' />"));
        }

        [Fact]
        public void FileChecksFailBeforeAnyRequest()
        {
            File.WriteAllText(F("have.txt"), "x");
            Assert.Equal(HttpError.ErrorFileAlreadyExist, Fail("<Http.Get URL='" + server.Url + "' FILE='" + F("have.txt") + "' />"));
            Assert.Equal(HttpError.ErrorFileNotExist, Fail("<Http.Post URL='" + server.Url + "' TYPE='nameValueFile' DATA='" + F("no.txt") + "' />"));
            Assert.Equal(HttpError.ErrorFileNotExist, Fail("<Http.Put URL='" + server.Url + "' TYPE='fromFile' DATA='" + F("no.txt") + "' />"));
            Assert.Equal(HttpError.ErrorFileNotExist, Fail("<Http.Patch URL='" + server.Url + "' TYPE='File' DATA='" + F("no.txt") + "' />"));
            // No request reached the server, so all four file checks ran before sending.
            Assert.Empty(server.Requests);
        }

        private static Enum Fail(string step)
        {
            // Assert.Throws fails the test unless exactly ActivityException is thrown.
            return Assert.Throws<ActivityException>(() => new Task().Run(step)).Code;
        }
    }
}
