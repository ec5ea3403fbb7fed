using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using calriVio.HttpLib;

namespace Core.AndroidSupport.Utility
{
    /// <summary>
    /// Uploads a stream to the phone's helper app in one POST.
    /// </summary>
    public class ImportAndroidUtils
    {
        /// <summary>
        /// Sends the stream's content (and closes the stream) with the given headers; returns the
        /// phone's answer. Network and HTTP errors are thrown.
        /// </summary>
        public string UploadFile(string url, Stream stream, List<HeaderEntity> header = null)
        {
            var request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = "POST";
            request.Timeout = 3600000;
            request.ContentType = "application/octet-stream";
            request.AllowWriteStreamBuffering = false;
            request.SendChunked = true;
            foreach (var item in header ?? new List<HeaderEntity>())
            {
                request.Headers[item.Key] = item.Value;
            }
            using (stream)
            using (var body = request.GetRequestStream())
            {
                stream.CopyTo(body);
            }
            using (var response = request.GetResponse())
            using (var reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
