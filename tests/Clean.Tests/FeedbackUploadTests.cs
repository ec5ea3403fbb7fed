using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Module.FeedBack.Models;
using Module.FeedBack.Uitilites;
using Xunit;

namespace Clean.Tests
{
    /// <summary>
    /// Sending a feedback to the feedback server, here a listener on this machine that the setting
    /// points at: what is sent, and how the server's answers come back to the dialog.
    /// </summary>
    public class FeedbackUploadTests : IDisposable
    {
        private readonly HttpListener _server = new HttpListener();
        private readonly string _file = Path.Combine(Path.GetTempPath(), "logfiles-" + Guid.NewGuid().ToString("N") + ".zip");
        private readonly string _url;

        public FeedbackUploadTests()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            _url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/feedback/";
            probe.Stop();
            _server.Prefixes.Add(_url);
            _server.Start();
            FeedbackUpload.ServerUrl = _url;
        }

        public void Dispose()
        {
            _server.Close();
            File.Delete(_file);
        }

        /// <summary>
        /// Answers the next request with the status and body given, and hands back what it got.
        /// </summary>
        private Task<string> Answer(int status, string body)
        {
            return Task.Run(() =>
            {
                var context = _server.GetContext();
                string request = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
                byte[] data = Encoding.UTF8.GetBytes(body);
                context.Response.StatusCode = status;
                context.Response.OutputStream.Write(data, 0, data.Length);
                context.Response.Close();
                return request;
            });
        }

        private static async Task<(string Result, double Progress, long Size)> Send(string filePath)
        {
            string result = null;
            double progress = -1;
            long size = -1;
            await new FeedbackUpload().UpLoadFile("user@example.com", "<br>It stops</br>", "en", "1.0.0", new FBUploadModel(filePath, new CancellationTokenSource()),
                (p, s, id) => { progress = p; size = s; }, r => result = r, true);
            return (result, progress, size);
        }

        [Fact]
        public async Task SendsTheFormWithTheLogsAndReportsTheServersAnswer()
        {
            File.WriteAllText(_file, "log zip content");
            var received = Answer(200, "{\"id\":\"T-1\"}");
            var sent = await Send(_file);
            string request = await received;
            Assert.Contains("user@example.com", request);
            Assert.Contains("<br>It stops</br>", request);
            Assert.Contains("log zip content", request);
            Assert.Contains(Path.GetFileName(_file), request);
            Assert.Equal("{\"id\":\"T-1\"}", sent.Result);
            Assert.Equal(15, sent.Size);

            // A ticket already open is refused with 422, which the dialog tells apart.
            received = Answer(422, "");
            sent = await Send(null);
            Assert.DoesNotContain("filename", await received);
            Assert.Equal("422", sent.Result);
            Assert.Equal(0, sent.Progress);

            // No server: an empty answer and a failed progress.
            _server.Stop();
            sent = await Send(null);
            Assert.Equal("", sent.Result);
            Assert.Equal((0d, 0L), (sent.Progress, sent.Size));
        }
    }
}
