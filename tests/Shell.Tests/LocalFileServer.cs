using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Shell.Tests
{
    /// <summary>
    /// An HttpListener on 127.0.0.1 that answers every request with one body (or with a status
    /// alone) and records the last path asked for.
    /// </summary>
    internal sealed class LocalFileServer : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly byte[] _body;
        private readonly int _status;

        public string BaseUrl { get; }

        public string LastPath { get; private set; }

        /// <summary>
        /// Listens at baseUrl, or at a free port of 127.0.0.1.
        /// </summary>
        public LocalFileServer(string body, int status = 200, string baseUrl = null)
        {
            _body = body == null ? null : Encoding.UTF8.GetBytes(body);
            _status = status;
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            BaseUrl = baseUrl ?? $"http://127.0.0.1:{port}/";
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
                LastPath = context.Request.Url.AbsolutePath;
                context.Response.StatusCode = _status;
                if (_body != null && _status == 200)
                {
                    context.Response.ContentLength64 = _body.Length;
                    context.Response.OutputStream.Write(_body, 0, _body.Length);
                }
                context.Response.Close();
            }
        }

        public void Dispose()
        {
            _listener.Close();
        }
    }
}
