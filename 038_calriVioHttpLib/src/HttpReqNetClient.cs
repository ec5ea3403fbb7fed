using System.IO;
using System.Net;
using System.Text;

namespace calriVio.HttpLib
{
    /// <summary>
    /// One request to one URL, set up step by step (timeout, headers) and then sent with
    /// GetHttpResponse. An answer with an error status is returned like any other; only when no
    /// answer comes at all is the result null.
    /// </summary>
    public class HttpReqNetClient
    {
        private readonly HttpWebRequest _request;

        public HttpReqNetClient(string url) : this(url, "GET")
        {
        }

        public HttpReqNetClient(string url, string method)
        {
            _request = (HttpWebRequest)WebRequest.Create(url);
            _request.Method = method.ToUpperInvariant();
        }

        public void TimeOutSet(int timeOut)
        {
            _request.Timeout = timeOut;
            _request.ReadWriteTimeout = timeOut;
        }

        public void ContentType(string contentType)
        {
            _request.ContentType = contentType;
        }

        public void AcceptSet(string accept)
        {
            _request.Accept = accept;
        }

        public void AddHead(string name, string value)
        {
            _request.Headers[name] = value;
        }

        public HttpResponse GetHttpResponse(string requestData)
        {
            try
            {
                if (!string.IsNullOrEmpty(requestData) && _request.Method != "GET")
                {
                    byte[] body = Encoding.UTF8.GetBytes(requestData);
                    _request.ContentLength = body.Length;
                    using (var stream = _request.GetRequestStream())
                    {
                        stream.Write(body, 0, body.Length);
                    }
                }
                using (var response = (HttpWebResponse)_request.GetResponse())
                {
                    return Read(response);
                }
            }
            catch (WebException ex) when (ex.Response is HttpWebResponse response)
            {
                using (response)
                {
                    return Read(response);
                }
            }
            catch (WebException ex)
            {
                System.Diagnostics.Trace.TraceError($"Request {_request.RequestUri} failed: {ex.Message}");
                return null;
            }
        }

        private static HttpResponse Read(HttpWebResponse response)
        {
            using (var reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
            {
                return new HttpResponse { ResponseCode = response.StatusCode.ToString(), ResponseBody = reader.ReadToEnd() };
            }
        }
    }
}
