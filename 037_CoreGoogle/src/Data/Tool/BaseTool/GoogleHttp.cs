using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Text;
using Newtonsoft.Json;

namespace Core.Google.Data.Tool.BaseTool
{
    // Stands in for Google's sign-in and storage clients: account and password are posted to
    // GoogleHosts.AuthUrl, and the account's data is read with the token it gives.
    /// <summary>
    /// The HTTP calls every Google service here makes: the account sign-in, JSON answers, folder
    /// listings and file downloads, each with the account's token.
    /// </summary>
    public static class GoogleHttp
    {
        /// <summary>
        /// Signs in with account and password. The answer is key=value lines: "Auth" holds the
        /// token; "Error" the reason of a refusal, with "Url" when the account wants a second step
        /// in the browser.
        /// </summary>
        public static Dictionary<string, string> SignIn(string email, string password)
        {
            var answer = new Dictionary<string, string>();
            string text;
            try
            {
                var request = (HttpWebRequest)WebRequest.Create(GoogleHosts.AuthUrl);
                request.Method = "POST";
                request.ContentType = "application/x-www-form-urlencoded";
                byte[] body = Encoding.UTF8.GetBytes("Email=" + Uri.EscapeDataString(email ?? "") + "&Passwd=" + Uri.EscapeDataString(password ?? ""));
                using (var stream = request.GetRequestStream())
                {
                    stream.Write(body, 0, body.Length);
                }
                text = ReadText(request);
            }
            catch (WebException e) when (e.Response != null)
            {
                using (var reader = new StreamReader(e.Response.GetResponseStream()))
                {
                    text = reader.ReadToEnd();
                }
            }
            catch (Exception e)
            {
                Trace.TraceWarning("google sign-in failed: " + e.Message);
                answer["Error"] = "NetworkError";
                return answer;
            }
            foreach (string line in text.Split('\n'))
            {
                int split = line.IndexOf('=');
                if (split > 0)
                {
                    answer[line.Substring(0, split).Trim()] = line.Substring(split + 1).Trim();
                }
            }
            return answer;
        }

        /// <summary>
        /// The JSON answer at url read as T; default(T) when the account holds nothing there.
        /// </summary>
        public static T GetJson<T>(string url, string token)
        {
            string text = GetText(url, token);
            return text == null ? default(T) : JsonConvert.DeserializeObject<T>(text);
        }

        /// <summary>
        /// The entries of a folder of the account's storage; null when there is no such folder.
        /// </summary>
        public static List<RemoteEntry> List(string folderUrl, string token)
        {
            return GetJson<List<RemoteEntry>>(folderUrl.TrimEnd('/') + "/", token);
        }

        /// <summary>
        /// The text at url, or null when the account holds nothing there (404).
        /// </summary>
        public static string GetText(string url, string token)
        {
            try
            {
                return ReadText(CreateGet(url, token));
            }
            catch (WebException e) when ((e.Response as HttpWebResponse)?.StatusCode == HttpStatusCode.NotFound)
            {
                return null;
            }
        }

        /// <summary>
        /// Downloads url to savePath; progress gets the bytes written and the total. A failed
        /// download leaves no file and returns false.
        /// </summary>
        public static bool Download(string url, string token, string savePath, Action<long, long> progress = null)
        {
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(savePath)));
                using (var response = CreateGet(url, token).GetResponse())
                using (var input = response.GetResponseStream())
                using (var output = File.Create(savePath))
                {
                    var buffer = new byte[81920];
                    long written = 0;
                    int read;
                    while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        output.Write(buffer, 0, read);
                        written += read;
                        progress?.Invoke(written, response.ContentLength);
                    }
                }
                return true;
            }
            catch (Exception e)
            {
                Trace.TraceWarning($"download <{url}> failed: {e.Message}");
                try { File.Delete(savePath); } catch (Exception) { }
                return false;
            }
        }

        private static HttpWebRequest CreateGet(string url, string token)
        {
            var request = (HttpWebRequest)WebRequest.Create(url);
            request.Headers[HttpRequestHeader.Authorization] = "Bearer " + token;
            return request;
        }

        private static string ReadText(WebRequest request)
        {
            using (var response = request.GetResponse())
            using (var reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
            {
                return reader.ReadToEnd();
            }
        }
    }

    /// <summary>
    /// One entry of a folder listing of the account's storage.
    /// </summary>
    public class RemoteEntry
    {
        public string name { get; set; }

        public long size { get; set; }

        public bool folder { get; set; }
    }
}
