using System;
using System.Diagnostics;
using System.Net;
using System.Text;
using Newtonsoft.Json;

namespace Core.Trash.Clear
{
    /// <summary>
    /// Deletes a file on the phone through the helper app's HTTP service ("host:port").
    /// </summary>
    public class ClearCache
    {
        /// <summary>
        /// The helper app's delete request: {"path"} in, "true" back once the file is gone.
        /// </summary>
        public const string CleanFileURL = "http://{0}/clean/file";

        private readonly string _ip;

        public ClearCache(string ip)
        {
            _ip = ip;
        }

        public bool StartClear(string path)
        {
            try
            {
                using (var client = new WebClient { Encoding = Encoding.UTF8 })
                {
                    client.Headers[HttpRequestHeader.ContentType] = "application/json";
                    string result = client.UploadString(string.Format(CleanFileURL, _ip), JsonConvert.SerializeObject(new { path }));
                    return result.Trim() == "true";
                }
            }
            catch (Exception ex)
            {
                Trace.TraceError($"clear <{path}> failed: {ex.Message}");
                return false;
            }
        }
    }
}
