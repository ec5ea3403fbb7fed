using System.IO;
using System.Net;
using System.Text;

namespace calriVio.HttpLib
{
    /// <summary>
    /// Plain HTTP client: sends a request with an optional UTF-8 body and returns the answer as
    /// text, bytes or a file. Network and HTTP errors are thrown to the caller as WebException.
    /// </summary>
    public class HttpReqNetClientExtend
    {
        public string RequestHttpData(string url, int timeOut, string requestMethod, string requestData)
        {
            return Encoding.UTF8.GetString(RequestHttpByteData(url, timeOut, requestMethod, requestData));
        }

        public byte[] RequestHttpByteData(string url, int timeOut, string requestMethod, string requestData)
        {
            using (var response = GetResponse(url, timeOut, requestMethod, requestData))
            using (var stream = response.GetResponseStream())
            using (var memory = new MemoryStream())
            {
                stream.CopyTo(memory);
                return memory.ToArray();
            }
        }

        /// <summary>
        /// Saves the answer to savePath; true once the whole body is written.
        /// </summary>
        public bool DownLoadData(string url, string savePath, int timeOut, string requestMethod, string requestData)
        {
            using (var response = GetResponse(url, timeOut, requestMethod, requestData))
            using (var stream = response.GetResponseStream())
            using (var file = new FileStream(savePath, FileMode.Create, FileAccess.Write))
            {
                stream.CopyTo(file);
            }
            return true;
        }

        private WebResponse GetResponse(string url, int timeOut, string requestMethod, string requestData)
        {
            var request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = string.IsNullOrEmpty(requestMethod) ? "GET" : requestMethod.ToUpperInvariant();
            request.Timeout = timeOut;
            request.ReadWriteTimeout = timeOut;
            if (request.Method != "GET")
            {
                byte[] body = Encoding.UTF8.GetBytes(requestData ?? "");
                request.ContentType = "application/json; charset=utf-8";
                request.ContentLength = body.Length;
                using (var stream = request.GetRequestStream())
                {
                    stream.Write(body, 0, body.Length);
                }
            }
            return request.GetResponse();
        }
    }
}
