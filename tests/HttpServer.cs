/*
 * Runs an HTTP listener on a free loopback port, with a background thread that takes one request
 * at a time. For each one it reads the whole body, records method, raw URL, headers and body in
 * Requests, and answers with a sid=abc cookie and a body of method and path. Last locks the list
 * as the thread does when adding to it, and Dispose closes the listener, which ends the loop.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Tests
{
    /// <summary>An HTTP server on 127.0.0.1 that records each request and answers "METHOD path".</summary>
    public sealed class HttpServer : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();

        public readonly List<Received> Requests = new List<Received>();

        /// <summary>
        /// Field initialisers run before the constructor body, so the URL is already set when it is
        /// registered as a prefix.
        /// </summary>
        public readonly string Url = "http://127.0.0.1:" + FreePort() + "/";

        public HttpServer()
        {
            listener.Prefixes.Add(Url);
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public Received Last
        {
            // Throws if no request has arrived yet.
            get { lock (Requests) return Requests[Requests.Count - 1]; }
        }

        public static int FreePort()
        {
            // Port 0 lets the system pick an unused port, and Stop releases it again so the caller
            // can bind it.
            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            int port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            return port;
        }

        private void Serve()
        {
            while (true)
            {
                HttpListenerContext context;
                // GetContext throws once Dispose has closed the listener, and returning here ends
                // the thread.
                try { context = listener.GetContext(); }
                catch (Exception) { return; }
                HttpListenerRequest request = context.Request;
                Received received = new Received { Method = request.HttpMethod, Path = request.RawUrl, Headers = request.Headers };
                using (StreamReader reader = new StreamReader(request.InputStream))
                    received.Body = reader.ReadToEnd();
                lock (Requests) Requests.Add(received);
                context.Response.Headers.Add("Set-Cookie", "sid=abc; Path=/");
                byte[] reply = Encoding.UTF8.GetBytes(request.HttpMethod + " " + request.RawUrl);
                // A HEAD response carries no body, so the reply text is written only for the other
                // methods.
                if (request.HttpMethod != "HEAD")
                    context.Response.OutputStream.Write(reply, 0, reply.Length);
                context.Response.Close();
            }
        }

        public void Dispose()
        {
            listener.Close();
        }

        public class Received
        {
            public string Method, Path, Body;
            public NameValueCollection Headers;
        }
    }
}
