using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Web;
using Core.AndroidSupport.Model;
using Core.AndroidSupport.Utility;
using calriVio.HttpLib;
using Utilities.FileOperation;

namespace Core.AndroidSupport.Communicate
{
    /// <summary>
    /// Base of the channels to the phone's helper app: one channel a data kind, all on the
    /// phone's forwarded address. It sends the requests and raises the transfer events that the
    /// channels report through.
    /// </summary>
    public class BaseHttpCommunicate
    {
        private const string sessionIdChars = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";
        private static readonly Random _random = new Random();

        protected string _requestIP;

        /// <summary>
        /// Armed until the first import de-duplicates against Data.
        /// </summary>
        protected bool _isDistinct = true;

        public BaseHttpCommunicate(string requestIP)
        {
            _requestIP = requestIP;
        }

        /// <summary>
        /// The records the last query read; imports are de-duplicated against them.
        /// </summary>
        public object Data { get; set; }

        /// <summary>
        /// Set when the user cancels: the items left are skipped.
        /// </summary>
        public bool IsSkip { get; set; }

        /// <summary>
        /// Items sent successfully in the running import.
        /// </summary>
        public int TransferSuccessCount { get; set; }

        public delegate void SingleTransferSuccessHandler(bool isSuccess, int successCount, int totalCount);

        public event SingleTransferSuccessHandler SingleTransferSuccessEvent;
        public event Action<string> SingleTransferItemEvent;
        public event Action<int, object> ImportFailedEvent;
        public event Action<double> TransferProgressEvent;
        public event Action<string> SingleDeleteADTrackEvent;

        #region Channel operations
        public virtual string Delete(object deleteObject)
        {
            throw new NotImplementedException();
        }

        public virtual bool EraseDevice()
        {
            throw new NotImplementedException();
        }

        public virtual string Export(string targetPath, object exportObject)
        {
            throw new NotImplementedException();
        }

        public virtual string Import(object importObject)
        {
            throw new NotImplementedException();
        }

        public virtual string ImportDocument(object importObject, string importDirPath)
        {
            throw new NotImplementedException();
        }

        public virtual string ImportDocument(object importObject, string importDirPath, bool isImpotyDevice = false)
        {
            throw new NotImplementedException();
        }

        public virtual string Edit(object editObject)
        {
            throw new NotImplementedException();
        }

        public virtual T Query<T>()
        {
            throw new NotImplementedException();
        }

        public virtual T QueryList<T>(string listId, int start, int count)
        {
            throw new NotImplementedException();
        }

        public virtual byte[] GetThumbnailData(object thumbnail)
        {
            throw new NotImplementedException();
        }

        public virtual void StopQuery()
        {
            throw new NotImplementedException();
        }
        #endregion

        #region Requests
        /// <summary>
        /// Sends the request and returns the answer as text; network and HTTP errors are thrown.
        /// </summary>
        public string RequestHttpData(string url, int timeOut, string requestMethod, string requestData, bool isWriteLog = false)
        {
            string result = new HttpReqNetClientExtend().RequestHttpData(url, timeOut, requestMethod, requestData);
            if (isWriteLog)
            {
                Trace.TraceInformation("request <" + url + ">, result length: " + result.Length);
            }
            return result;
        }

        public byte[] RequestHttpByteData(string url, int timeOut, string requestMethod = "", string requestData = "")
        {
            return new HttpReqNetClientExtend().RequestHttpByteData(url, timeOut, requestMethod, requestData);
        }

        /// <summary>
        /// Uploads each file with its attributes as the query string, reporting each one, and
        /// returns the phone's answer to the last file that arrived.
        /// </summary>
        public object ImportHttpData(List<ImportRequestEntity> entities, int dataCategory)
        {
            string result = "";
            for (int i = 0; i < entities.Count; i++)
            {
                var entity = entities[i];
                if (IsSkip)
                {
                    OnImportFailedEvent(dataCategory, entity);
                    continue;
                }
                var query = entity.attributes.Select(p => HttpUtility.UrlEncode(p.Key) + "=" + HttpUtility.UrlEncode(p.Value)).ToList();
                query.Add("category=" + dataCategory);
                string url = entity.requestUrl + (entity.requestUrl.Contains("?") ? "&" : "?") + string.Join("&", query);
                OnSingleTransferItemEvent(Path.GetFileName(entity.sourceUrl));
                try
                {
                    var request = (HttpWebRequest)WebRequest.Create(url);
                    request.Method = "POST";
                    request.Timeout = 600000;
                    request.ContentType = "application/octet-stream";
                    using (var file = File.OpenRead(entity.sourceUrl))
                    {
                        request.ContentLength = file.Length;
                        using (var stream = request.GetRequestStream())
                        {
                            file.CopyTo(stream);
                        }
                    }
                    using (var response = request.GetResponse())
                    using (var reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
                    {
                        result = reader.ReadToEnd();
                    }
                    OnSingleTransferSuccessEvent(true, 1, entities.Count);
                }
                catch (Exception ex)
                {
                    Trace.TraceWarning("upload <" + entity.sourceUrl + "> failed: " + ex.Message);
                    OnImportFailedEvent(dataCategory, entity);
                    OnSingleTransferSuccessEvent(false, 0, entities.Count);
                }
                OnTransferProgressEvent((i + 1) * 100.0 / entities.Count);
            }
            return result;
        }

        /// <summary>
        /// Downloads each file into its exportUrl folder (targetPath when empty) under a name not
        /// yet taken there, reporting each one; with isKeepCreateDate the file gets the phone's
        /// creation time. "0000" when every file arrived.
        /// </summary>
        public string ExportHttpData(string targetPath, List<ExportRequestEntity> entities, int dataCategory, bool isKeepCreateDate = false)
        {
            int success = 0;
            for (int i = 0; i < entities.Count; i++)
            {
                var entity = entities[i];
                if (IsSkip)
                {
                    break;
                }
                OnSingleTransferItemEvent(entity.fileName);
                try
                {
                    string folder = string.IsNullOrEmpty(entity.exportUrl) ? targetPath : entity.exportUrl;
                    Directory.CreateDirectory(folder);
                    string path = Path.Combine(folder, entity.fileName).GetAvailableFilePath();
                    new HttpReqNetClientExtend().DownLoadData(entity.requestUrl, path, 600000, "GET", "");
                    if (isKeepCreateDate && entity.PhotoCreateTime > 0)
                    {
                        var created = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds(entity.PhotoCreateTime).ToLocalTime();
                        File.SetCreationTime(path, created);
                        File.SetLastWriteTime(path, created);
                    }
                    success++;
                    OnSingleTransferSuccessEvent(true, 1, entities.Count);
                }
                catch (Exception ex)
                {
                    Trace.TraceWarning("export <" + entity.requestUrl + "> failed: " + ex.Message);
                    OnSingleTransferSuccessEvent(false, 0, entities.Count);
                }
                OnTransferProgressEvent((i + 1) * 100.0 / entities.Count);
            }
            return success == entities.Count ? "0000" : "";
        }

        /// <summary>
        /// Sends the file names to the phone, which answers with those it already holds; those
        /// are taken out of filePaths.
        /// </summary>
        protected void FilesDistinct(List<string> filePaths, string url)
        {
            var names = filePaths.Select(Path.GetFileName).ToList();
            var present = DllRegSvrLibrary.Serializa.SerializerHelper.DeserializeObject<List<string>>(
                RequestHttpData(url, 30000, "POST", DllRegSvrLibrary.Serializa.SerializerHelper.SerializerObject(names), true));
            if (present != null)
            {
                filePaths.RemoveAll(p => present.Contains(Path.GetFileName(p)));
            }
        }

        protected string RequestUrlEncode(string value)
        {
            return HttpUtility.UrlEncode(value);
        }

        /// <summary>
        /// Encodes the characters a URL path can't hold as they are (spaces, non-ASCII), keeping "/".
        /// </summary>
        protected string CNUrlEncode(string value)
        {
            return HttpUtility.UrlPathEncode(value);
        }

        /// <summary>
        /// Asks the phone to wipe one data kind; true when it answers "0000".
        /// </summary>
        protected bool EraseDeviceData(string url)
        {
            try
            {
                return RequestHttpData(url, 600000, "POST", "", true) == "0000";
            }
            catch (Exception ex)
            {
                Trace.TraceWarning("erase <" + url + "> failed: " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// True when the phone's helper app no longer answers on its address.
        /// </summary>
        protected bool DeviceIsDisConned()
        {
            try
            {
                RequestHttpData(string.Format(AdHttpRequestURLManager.getInstance().requestDeviceInfoURL, _requestIP), 3000, "GET", "");
                return false;
            }
            catch (Exception)
            {
                return true;
            }
        }

        /// <summary>
        /// A random code of letters and digits, used as upload session id and file name.
        /// </summary>
        public string GenerateSessionIdCode(int length = 7)
        {
            var code = new StringBuilder(length);
            lock (_random)
            {
                for (int i = 0; i < length; i++)
                {
                    code.Append(sessionIdChars[_random.Next(sessionIdChars.Length)]);
                }
            }
            return code.ToString();
        }
        #endregion

        #region Events
        protected void OnSingleTransferSuccessEvent(bool isSuccess, int successCount, int totalCount)
        {
            SingleTransferSuccessEvent?.Invoke(isSuccess, successCount, totalCount);
        }

        protected void OnSingleTransferItemEvent(string itemName)
        {
            SingleTransferItemEvent?.Invoke(itemName);
        }

        protected void OnImportFailedEvent(int dataType, object item)
        {
            ImportFailedEvent?.Invoke(dataType, item);
        }

        protected void OnTransferProgressEvent(double percent)
        {
            TransferProgressEvent?.Invoke(percent);
        }

        protected void OnSingleDeleteADTrackEvent(string id)
        {
            SingleDeleteADTrackEvent?.Invoke(id);
        }
        #endregion
    }
}
