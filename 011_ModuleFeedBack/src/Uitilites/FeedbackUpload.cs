using Module.FeedBack.Models;
using System;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace Module.FeedBack.Uitilites
{
    /// <summary>
    /// Sends one feedback to the feedback server: a multipart form with the reply address, the text,
    /// the language, the program's version, the kind of window it came from and, when there is one,
    /// the attached file.
    /// </summary>
    public class FeedbackUpload
    {
        /// <summary>
        /// The feedback server, from the program's configuration (appSettings "FeedbackUrl").
        /// </summary>
        public static string ServerUrl { get; set; } = ConfigurationManager.AppSettings["FeedbackUrl"] ?? "https://feedback.example/api/feedback";

        /// <summary>
        /// progress gets (percent, file size, task id), with (0, 0) when the upload failed; result
        /// gets the server's answer: its body when accepted, the status code ("422" for a ticket
        /// already open) when refused, "" when the server was not reached.
        /// </summary>
        public async Task UpLoadFile(string email, string body, string language, string version, FBUploadModel model, Action<double, long, string> progress, Action<string> result, bool isNormal)
        {
            string taskId = Guid.NewGuid().ToString("N");
            long fileSize = 0;
            string answer = "";
            try
            {
                using (var client = new HttpClient())
                using (var form = new MultipartFormDataContent())
                {
                    form.Add(new StringContent(email ?? ""), "email");
                    form.Add(new StringContent(body ?? ""), "content");
                    form.Add(new StringContent(language ?? ""), "language");
                    form.Add(new StringContent(version ?? ""), "version");
                    form.Add(new StringContent(isNormal ? "normal" : "emergency"), "type");
                    if (!string.IsNullOrEmpty(model.FilePath) && File.Exists(model.FilePath))
                    {
                        byte[] data = File.ReadAllBytes(model.FilePath);
                        fileSize = data.Length;
                        form.Add(new ByteArrayContent(data), "file", Path.GetFileName(model.FilePath));
                    }
                    using (var response = await client.PostAsync(ServerUrl, form, model.Cancellation.Token))
                    {
                        answer = response.IsSuccessStatusCode ? await response.Content.ReadAsStringAsync() : ((int)response.StatusCode).ToString();
                        progress?.Invoke(response.IsSuccessStatusCode ? 100 : 0, response.IsSuccessStatusCode ? fileSize : 0, taskId);
                    }
                }
            }
            catch (Exception ex)
            {
                Trace.TraceError($"feedback upload failed: {ex.Message}");
                progress?.Invoke(0, 0, taskId);
            }
            result?.Invoke(answer);
        }
    }
}
