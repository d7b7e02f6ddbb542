using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace TeacherSpace.Tests
{
    /// <summary>
    /// A small HTTP server on 127.0.0.1 (a free port) for tests of code that calls a server. Every request is
    /// recorded and answered with the text the test's handler returns (null: 404).
    /// </summary>
    public sealed class TestServer : IDisposable
    {
        public class Request
        {
            public string Method;
            public string Path;
            public string Query;
            public string Body;
            public string Token;
        }

        private readonly HttpListener listener = new HttpListener();
        private readonly Func<Request, string> handler;
        private readonly List<Request> requests = new List<Request>();

        public TestServer(Func<Request, string> handler)
        {
            this.handler = handler;
            Url = FreeUrl();
            listener.Prefixes.Add(Url);
            listener.Start();
            Task.Run(Serve);
        }

        public string Url { get; }

        /// <summary>An address on 127.0.0.1 with a port nothing listens on, for tests that need their own listener.</summary>
        public static string FreeUrl()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return $"http://127.0.0.1:{port}/";
        }

        /// <summary>Waits up to 20 s for what the code under test does in the background; whether it came.</summary>
        public static bool WaitFor(Func<bool> condition)
        {
            var watch = Stopwatch.StartNew();
            while (!condition())
            {
                if (watch.Elapsed > TimeSpan.FromSeconds(20))
                {
                    return false;
                }
                Thread.Sleep(100);
            }
            return true;
        }

        public List<Request> Requests
        {
            get { lock (requests) return new List<Request>(requests); }
        }

        /// <summary>The platform's envelope {code, message, result}.</summary>
        public static string Ok(object result)
        {
            return JsonConvert.SerializeObject(new { code = 0, message = "success", result });
        }

        private async Task Serve()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = await listener.GetContextAsync();
                }
                catch (Exception)
                {
                    return;
                }
                var request = new Request
                {
                    Method = context.Request.HttpMethod,
                    Path = context.Request.Url.AbsolutePath,
                    Query = context.Request.Url.Query,
                    Token = context.Request.Headers["token"],
                };
                using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                {
                    request.Body = reader.ReadToEnd();
                }
                lock (requests) requests.Add(request);
                var body = handler(request);
                var bytes = Encoding.UTF8.GetBytes(body ?? "");
                context.Response.StatusCode = body == null ? 404 : 200;
                context.Response.ContentType = "application/json";
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }

        public void Dispose()
        {
            listener.Close();
        }
    }
}
