using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Resources.Tests
{
    /// <summary>
    /// An HttpListener on 127.0.0.1 that records each request body and answers with a fixed status.
    /// </summary>
    internal sealed class LocalHttpServer : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly int _status;

        public BlockingCollection<(string Path, string Body)> Requests { get; } = new BlockingCollection<(string, string)>();

        public string BaseUrl { get; }

        public LocalHttpServer(int status = 200)
        {
            _status = status;
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            BaseUrl = $"http://127.0.0.1:{port}/";
            _listener.Prefixes.Add(BaseUrl);
            _listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        private void Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try { context = _listener.GetContext(); }
                catch { return; }
                string body;
                using (var reader = new StreamReader(context.Request.InputStream))
                {
                    body = reader.ReadToEnd();
                }
                Requests.Add((context.Request.Url.PathAndQuery, body));
                context.Response.StatusCode = _status;
                context.Response.Close();
            }
        }

        public (string Path, string Body) Next()
        {
            if (!Requests.TryTake(out var request, TimeSpan.FromSeconds(20)))
            {
                throw new TimeoutException("no request reached the local server");
            }
            return request;
        }

        public void Dispose()
        {
            _listener.Close();
        }
    }
}
