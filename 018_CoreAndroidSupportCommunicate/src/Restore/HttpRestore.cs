using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Text;
using Core.AndroidSupport.Utility;
using Project.Enums.Data;

namespace Core.AndroidSupport.Communicate.Restore
{
    /// <summary>
    /// Restores data to the phone's helper app: files are written to a path on the phone, and the
    /// data of one category (a protobuf IMBDevice) is handed to the app, which inserts it. The
    /// phone answers "0000" when it took the upload.
    /// </summary>
    public class HttpRestore : BaseHttpCommunicate
    {
        private const string SuccessAnswer = "0000";

        private HttpWebRequest _currentRequest;

        public HttpRestore(string requestIP, bool isDistinct)
            : base(requestIP)
        {
            _isDistinct = isDistinct;
        }

        /// <summary>
        /// The name of the upload running and how much of it was sent, 0-100.
        /// </summary>
        public event Action<string, double> UploadProgressEvent;

        /// <summary>
        /// Hands the category's data to the phone, which stores it at remotePath and inserts it.
        /// </summary>
        public bool UploadInfo(string id, DataCategory category, Stream data, string remotePath, int timeOut)
        {
            string url = string.Format(AdHttpRequestURLManager.getInstance().requestRestoreInfoURL, _requestIP)
                + "?id=" + RequestUrlEncode(string.IsNullOrEmpty(id) ? GenerateSessionIdCode() : id)
                + "&category=" + RequestUrlEncode(category.ToString())
                + "&path=" + RequestUrlEncode(remotePath);
            return Upload(url, data, remotePath, timeOut);
        }

        /// <summary>
        /// Hands the category's data saved in the file folder + itemPath to the phone.
        /// </summary>
        public bool UploadInfo(string id, DataCategory category, string folder, string itemPath, int timeOut)
        {
            string path = folder + itemPath;
            if (!File.Exists(path))
            {
                Trace.TraceWarning("restore file <" + path + "> does not exist");
                return false;
            }
            using (var data = File.OpenRead(path))
            {
                return UploadInfo(id, category, data, itemPath.Replace('\\', '/'), timeOut);
            }
        }

        /// <summary>
        /// Writes the local file to remotePath on the phone (a relative path is under its shared storage).
        /// </summary>
        public bool UploadFile(string id, string localPath, string remotePath)
        {
            if (string.IsNullOrEmpty(localPath) || !File.Exists(localPath))
            {
                Trace.TraceWarning("upload file <" + localPath + "> does not exist");
                return false;
            }
            using (var data = File.OpenRead(localPath))
            {
                return UploadFile(id, data, remotePath);
            }
        }

        public bool UploadFile(string localPath, string remotePath)
        {
            return UploadFile("", localPath, remotePath);
        }

        /// <summary>
        /// Writes the data to remotePath on the phone; the stream is closed afterwards.
        /// </summary>
        public bool UploadFile(string id, Stream data, string remotePath)
        {
            using (data)
            {
                string url = string.Format(AdHttpRequestURLManager.getInstance().requestFileUploadURL, _requestIP)
                    + "?id=" + RequestUrlEncode(string.IsNullOrEmpty(id) ? GenerateSessionIdCode() : id)
                    + "&path=" + RequestUrlEncode(remotePath.Replace('\\', '/'));
                return Upload(url, data, remotePath, 600000);
            }
        }

        /// <summary>
        /// Stops the running upload without telling the phone; what is left is skipped.
        /// </summary>
        public void SkipThreadWithoutRequest()
        {
            IsSkip = true;
            _currentRequest?.Abort();
        }

        private bool Upload(string url, Stream data, string name, int timeOut)
        {
            if (IsSkip)
            {
                return false;
            }
            try
            {
                var request = (HttpWebRequest)WebRequest.Create(url);
                request.Method = RequsetType.POST.ToString();
                request.Timeout = timeOut;
                request.ReadWriteTimeout = timeOut;
                request.ContentType = "application/octet-stream";
                request.AllowWriteStreamBuffering = false;
                request.ContentLength = data.Length - data.Position;
                _currentRequest = request;
                long total = request.ContentLength;
                long sent = 0;
                var buffer = new byte[81920];
                using (var stream = request.GetRequestStream())
                {
                    int read;
                    while ((read = data.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        stream.Write(buffer, 0, read);
                        sent += read;
                        UploadProgressEvent?.Invoke(name, total == 0 ? 100 : sent * 100.0 / total);
                    }
                }
                if (total == 0)
                {
                    UploadProgressEvent?.Invoke(name, 100);
                }
                string answer;
                using (var response = request.GetResponse())
                using (var reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
                {
                    answer = reader.ReadToEnd();
                }
                if (answer.Trim() != SuccessAnswer)
                {
                    Trace.TraceWarning("upload <" + name + "> refused: " + answer);
                    return false;
                }
                TransferSuccessCount++;
                return true;
            }
            catch (Exception ex)
            {
                Trace.TraceWarning("upload <" + name + "> failed: " + ex.Message);
                return false;
            }
            finally
            {
                _currentRequest = null;
            }
        }
    }
}
