using Core.Trash.Clear.Models;
using Newtonsoft.Json;
using System;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Core.Trash.Clear
{
    /// <summary>
    /// A file scan done by the helper app over its clean socket ("host:port", the local end of the
    /// forward to the phone): one JSON request line is sent, and each line that comes back is one
    /// file, until the phone closes the connection. The scan runs on its own thread; ScanComplete
    /// follows the last ScanProgress, also when the connection fails.
    /// </summary>
    public abstract class ScanSocketBase
    {
        private readonly string _socketIP;

        protected ScanSocketBase(string socketIP)
        {
            _socketIP = socketIP;
        }

        public event Action<TrashModel> ScanProgress;

        public event Action ScanComplete;

        /// <summary>
        /// The request line sent to the phone.
        /// </summary>
        protected abstract object Request { get; }

        public void StartScan()
        {
            new Thread(Scan) { IsBackground = true, Name = GetType().Name }.Start();
        }

        private void Scan()
        {
            try
            {
                string[] hostPort = _socketIP.Split(':');
                using (var client = new TcpClient(hostPort[0], int.Parse(hostPort[1])))
                using (var stream = client.GetStream())
                using (var reader = new StreamReader(stream, Encoding.UTF8))
                {
                    byte[] request = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(Request) + "\n");
                    stream.Write(request, 0, request.Length);
                    string line;
                    while ((line = reader.ReadLine()) != null)
                    {
                        if (line.Trim().Length > 0)
                        {
                            ScanProgress?.Invoke(JsonConvert.DeserializeObject<TrashModel>(line));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Trace.TraceError($"{GetType().Name} failed: {ex.Message}");
            }
            ScanComplete?.Invoke();
        }
    }
}
