using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Repair.Tests
{
    /// <summary>
    /// The firmware servers on this machine: the test puts each answer under its path.
    /// </summary>
    public sealed class FirmwareServer : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly Dictionary<string, byte[]> _answers = new Dictionary<string, byte[]>();

        public FirmwareServer()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            _listener.Prefixes.Add(Url + "/");
            _listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public string Url { get; }

        /// <summary>
        /// How many times each path was asked for.
        /// </summary>
        public Dictionary<string, int> Hits { get; } = new Dictionary<string, int>();

        public void Put(string path, string text) => Put(path, Encoding.UTF8.GetBytes(text));

        public void Put(string path, byte[] data)
        {
            lock (_answers)
            {
                _answers[path] = data;
            }
        }

        private void Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = _listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                byte[] data;
                lock (_answers)
                {
                    string path = context.Request.Url.AbsolutePath;
                    _answers.TryGetValue(path, out data);
                    lock (Hits)
                    {
                        Hits[path] = (Hits.TryGetValue(path, out int hits) ? hits : 0) + 1;
                    }
                }
                context.Response.StatusCode = data == null ? 404 : 200;
                if (data != null)
                {
                    context.Response.ContentLength64 = data.Length;
                    context.Response.OutputStream.Write(data, 0, data.Length);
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
