/*
 * Drives WhatsApp-related work on a connected phone over HTTP. This covers install, login, backup
 * and restore checks, uploading a Google backup, and downloading msgstore.db and media files. It
 * also lists media and contacts, installs or removes WhatsApp packages, and starts and polls an
 * unpack. Each call formats an endpoint from AdHttpRequestURLManager with the stored device
 * address. The request goes through one shared HttpReqNetClientExtend, or through
 * ImportAndroidUtils or HttpApp for uploads, installs and removals. JSON replies are mapped onto
 * the entity classes, whose code or status becomes the bool or int returned. Installation is the
 * one stateful path, sharing isInstallSuccess and resetEvent with its event handlers.
 */
using Core.AndroidSupport.Communicate.Apk;
using Core.AndroidSupport.Communicate.WhatsApp.entity;
using Core.AndroidSupport.Model;
using Core.AndroidSupport.Utility;
using calriVio.HttpLib;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Web;
namespace Core.AndroidSupport.Communicate.WhatsApp
{
    /// <summary>
    /// Unlike HttpVideo it has no base class, so it keeps its own device address and one client for
    /// all requests.
    /// </summary>
    public class HttpWhatsApp
    {
        string _requestIP;
        HttpReqNetClientExtend _clientExtend;


        /// <summary>
        /// Starts unsignalled; the install success and failure handlers set it and
        /// InstallSpecificWhatsApp waits on it. As an AutoResetEvent it resets itself after
        /// releasing that wait.
        /// </summary>
        AutoResetEvent resetEvent = new AutoResetEvent(false);

        /// <summary>
        /// Cleared at the start of each install and written only by the success handler.
        /// </summary>
        bool isInstallSuccess;

        /// <summary>
        /// Relays HttpApp upload progress during InstallSpecificWhatsApp.
        /// </summary>
        public event Action<double> EventTransferApkProgress;

        public HttpWhatsApp(string requestIP)
        {
            _requestIP = requestIP;
            _clientExtend = new HttpReqNetClientExtend();
        }

        /// <summary>
        /// Streams the file to the device with the headers merge=false and its bare file name.
        /// Success is judged only from the reply text, which must contain "insert ok" in any letter
        /// case.
        /// </summary>
        public bool UploadGoogleBackup(string googlebackupPath)
        {
            bool bFlag = false;
            string requestUrl = string.Format(AdHttpRequestURLManager.getInstance().requestGoogleBackupInsertURL, _requestIP);
            ImportAndroidUtils client = new ImportAndroidUtils();
            List<HeaderEntity> customHeaders = new List<HeaderEntity>() { new HeaderEntity("merge", "false") };

            FileInfo fileInfo = new FileInfo(googlebackupPath);
            customHeaders.Add(new HeaderEntity("filename", fileInfo.Name));

            string response = client.UploadFile(requestUrl, (Stream)File.OpenRead(googlebackupPath), header: customHeaders);

            if (response.ToLower().Contains("insert ok".ToLower()))
            {
                bFlag = true;
            }
            return bFlag;
        }

        /// <summary>
        /// 这里返回0说明手机返回响应 007，手机API版本过低。
        /// </summary>
        /// <returns></returns>
        public int CheckWhatsAppInstall()
        {
            // Stays -1 when the reply cannot be read into CheckInstallResultData; otherwise the
            // device's code is returned as is.
            int result = -1;
            string requestUrl = string.Format(AdHttpRequestURLManager.getInstance().requestCheckWhatsAppInstallURL, _requestIP);
            // The raw reply is compared with "007" before any JSON parsing is tried.
            string value = _clientExtend.RequestHttpData(requestUrl, 10000, "GET", null);
            if (value == "007")
            {
                return 0;
            }
            CheckInstallResultData resultData = Core.Json.JsonConvert.DeserializeObject<CheckInstallResultData>(value);
            if (resultData != null)
            {
                result = resultData.code;
            }
            return result;
        }

        /// <summary>
        /// 导出资源
        /// </summary>
        /// <param name="saveDir"></param>
        /// <param name="subPaths"></param>
        /// <returns></returns>
        public bool Export(string saveDir, params string[] subPaths)
        {
            string requestUrl = string.Format(AdHttpRequestURLManager.getInstance().requestWhatsAppbackupURL, _requestIP);
            if (subPaths == null)
            {
                return false;
            }
            // Each entry is a device path sent as the path query value. The local name is the text
            // after its last slash: "/databases/msgstore.db" becomes "msgstore.db", and a path
            // with no slash is used whole.
            foreach (string subPath in subPaths)
            {
                string requestStr = requestUrl + "?path=" + subPath;
                string filePath = Path.Combine(saveDir, subPath.Substring(subPath.LastIndexOf("/") + 1));
                _clientExtend.DownLoadData(requestStr, filePath, 60000, "", "");
            }
            // Returns true whenever subPaths is not null; the download results are not checked.
            return true;
        }

        /// <summary>
        /// 返回已经存在的路径
        /// </summary>
        /// <param name="mediadata"></param>
        /// <returns></returns>
        public List<string> GetWhatsAppExistMediaData(List<string> mediadata)
        {
            List<string> dataList = new List<string>();
            try
            {
                string requestUrl = string.Format(AdHttpRequestURLManager.getInstance().requestCheckExistMediaListURL, _requestIP);



                // The candidate paths go up as a JSON array, and the reply is read as the paths
                // the device reports; the timeout is 10000000.
                dataList = Core.Json.JsonConvert.DeserializeObject<List<string>>(_clientExtend.RequestHttpData(requestUrl, 10000000, "POST", Core.Json.JsonConvert.SerializeObject(mediadata)));
            }
            catch (Exception exception)
            {
                System.Diagnostics.Trace.TraceError("Get WhatsApp Exist Media  Failed:" + exception.Message);
                // On an exception, and on a null reply below, the input list is returned
                // unchanged, so every path then counts as existing.
                dataList = mediadata;
            }
            if (dataList == null)
            {
                dataList = mediadata;
            }
            return dataList;
        }

        /// <summary>
        /// 将msg数据库导出
        /// </summary>
        /// <param name="saveDir"></param>
        /// <returns></returns>
        public bool Export(string saveDir)
        {
            string requestUrl = string.Format(AdHttpRequestURLManager.getInstance().requestWhatsAppbackupURL, _requestIP);
            List<string> localZipPath = new List<string>();
            // Same download loop as the other Export overload with one fixed path, so the file
            // lands as msgstore.db in saveDir.
            localZipPath.Add("/databases/msgstore.db");

            foreach (string subPath in localZipPath)
            {
                string requestStr = requestUrl + "?path=" + subPath;
                string filePath = Path.Combine(saveDir, subPath.Substring(subPath.LastIndexOf("/") + 1));
                _clientExtend.DownLoadData(requestStr, filePath, 60000, "", "");
            }
            return true;
        }

        public void ExportMedia(string path, string savePath)
        {
            // The device path is URL-encoded into the download endpoint, and the file is written
            // to savePath as given.
            string requestUrl = string.Format(AdHttpRequestURLManager.getInstance().requestVideoDownloadURL, _requestIP, HttpUtility.UrlEncode(path));
            _clientExtend.DownLoadData(requestUrl, savePath, 60000, "", "");
        }

        public bool IsBackup()
        {
            bool bIsBuckUp = false;
            string requestUrl = string.Format(AdHttpRequestURLManager.getInstance().requestWhatsAppIsbackupURL, _requestIP);
            // Only code 1 means yes; any other code or an unreadable reply gives false. IsRestore
            // and Islogin follow the same rule.
            CheckInstallResultData resultData = Json.JsonConvert.DeserializeObject<CheckInstallResultData>(_clientExtend.RequestHttpData(requestUrl, 10000, "GET", null));
            if (resultData != null)
            {
                bIsBuckUp = resultData.code == 1;
            }
            return bIsBuckUp;
        }

        public bool IsRestore()
        {
            bool bIsResotre = false;
            string requestUrl = string.Format(AdHttpRequestURLManager.getInstance().requestWhatsAppIsRestoreURL, _requestIP);
            CheckInstallResultData resultData = Json.JsonConvert.DeserializeObject<CheckInstallResultData>(_clientExtend.RequestHttpData(requestUrl, 10000, "GET", null));
            if (resultData != null)
            {
                bIsResotre = resultData.code == 1;
            }
            return bIsResotre;
        }

        public bool UninstallCustomWhatsapp()
        {
            HttpApp app = new HttpApp(_requestIP);
            List<string> packageNames = new List<string>();
            packageNames.Add("com.fwhatsapp");
            string result = app.Delete(packageNames);
            // The deletion result string from HttpApp counts as success unless it is "0" or "-1".
            return result != "0" && result != "-1";
        }
        public bool OpenWhatsAppInfo()
        {
            bool bIsResotre = false;
            // The package name is formatted into the endpoint next to the address; code 1 means
            // success.
            string requestUrl = string.Format(AdHttpRequestURLManager.getInstance().requestWhatsAppAppInfoURL, _requestIP, "com.fwhatsapp");
            OpenAppInfoResultData resultData = Json.JsonConvert.DeserializeObject<OpenAppInfoResultData>(_clientExtend.RequestHttpData(requestUrl, 10000, "GET", null));
            if (resultData != null)
            {
                bIsResotre = resultData.code == 1;
            }
            return bIsResotre;
        }
        public bool CheckOpenStoragePermission()
        {
            bool bIsResotre = false;
            string requestUrl = string.Format(AdHttpRequestURLManager.getInstance().requestWhatsAppCheckPermissionURL, _requestIP);
            CheckOpenStoragePermissionData resultData = Json.JsonConvert.DeserializeObject<CheckOpenStoragePermissionData>(_clientExtend.RequestHttpData(requestUrl, 10000, "GET", null));
            if (resultData != null)
            {
                // Returns the available flag directly, or false for an unreadable reply.
                bIsResotre = resultData.available;
            }
            return bIsResotre;
        }
        public bool InstallSpecificWhatsApp(string path)
        {
            // Cleared first so that a failure event, which never writes this flag, leaves the
            // result false.
            isInstallSuccess = false;
            HttpApp app = new HttpApp(_requestIP);
            // Progress, success and failure events are wired to this instance's handlers around
            // the InstallApk call.
            app.TransferProgressEvent += HttpApp_TransferProgressEvent;
            app.SingleTransferSuccessEvent += HttpApp_SingleTransferSuccessEvent; ;
            app.ImportFailedEvent += HttpApp_ImportFailedEvent; ;
            app.InstallApk(path);

            app.TransferProgressEvent -= HttpApp_TransferProgressEvent;
            app.SingleTransferSuccessEvent -= HttpApp_SingleTransferSuccessEvent; ;
            app.ImportFailedEvent -= HttpApp_ImportFailedEvent; ;
            // Blocks until a success or failure handler has signalled resetEvent.
            resetEvent.WaitOne();
            return isInstallSuccess;
        }

        /// <summary>
        /// A failure only releases the wait; isInstallSuccess keeps the false set at the start.
        /// </summary>
        private void HttpApp_ImportFailedEvent(int arg1, object arg2)
        {
            resetEvent.Set();
        }

        /// <summary>
        /// The flag reported by HttpApp becomes the install result.
        /// </summary>
        private void HttpApp_SingleTransferSuccessEvent(bool isSucess, int count, int totalCount)
        {
            isInstallSuccess = isSucess;
            resetEvent.Set();
        }

        private void HttpApp_TransferProgressEvent(double progress)
        {
            EventTransferApkProgress?.Invoke(progress);
        }

        public bool UninstallOfficalWhatsapp()
        {
            HttpApp app = new HttpApp(_requestIP);
            List<string> packageNames = new List<string>();
            packageNames.Add("com.whatsapp");
            string result = app.Delete(packageNames);
            return result != "0" && result != "-1";
        }

        public bool UninstallSpecialWhatsapp()
        {
            HttpApp app = new HttpApp(_requestIP);
            List<string> packageNames = new List<string>();
            packageNames.Add("com.fwhatsapp");
            string result = app.Delete(packageNames);
            return result != "0" && result != "-1";
        }
        public List<MediaData> GetWhatsAppMediaDatas()
        {
            List<MediaData> mediaDatas = new List<MediaData>();
            try
            {
                string requestUrl = string.Format(AdHttpRequestURLManager.getInstance().requestNewWhatsAppMediaListURL, _requestIP);
                // On an exception the empty list created above is returned; if parsing yields
                // null, null is returned.
                mediaDatas = Core.Json.JsonConvert.DeserializeObject<List<MediaData>>(_clientExtend.RequestHttpData(requestUrl, 10000000, "GET", null));
            }
            catch (Exception exception)
            {
                System.Diagnostics.Trace.TraceError("Get WhatsApp Media  Failed:" + exception.Message);
            }
            return mediaDatas;
        }

        public List<OldWhatsAppMediaData> GetOldWhatsAppMediaDatas()
        {
            string requestUrl = string.Format(AdHttpRequestURLManager.getInstance().requestWhatsAppMediaListURL, _requestIP);
            // There is no catch here, so request or parse errors reach the caller.
            return Core.Json.JsonConvert.DeserializeObject<List<OldWhatsAppMediaData>>(_clientExtend.RequestHttpData(requestUrl, 10000, "GET", null));
        }
        public List<WhatsAppContactData> GetWhatsAppContactDatas()
        {
            string requestUrl = string.Format(AdHttpRequestURLManager.getInstance().requestWhatsAppContactListURL, _requestIP);
            // Uses a 3600000 timeout and, like the old media list, lets errors reach the caller.
            return Core.Json.JsonConvert.DeserializeObject<List<WhatsAppContactData>>(_clientExtend.RequestHttpData(requestUrl, 3600000, "GET", null));
        }

        public byte[] GetJavaArrayListContacts(string[] contacts)
        {
            string requestUrl = string.Format(AdHttpRequestURLManager.getInstance().requestJavaArrayListContactsURL, _requestIP);
            // Sends the strings as a JSON array and returns the reply as raw, unparsed bytes.
            return _clientExtend.RequestHttpByteData(requestUrl, 10000, "POST", Core.Json.JsonConvert.SerializeObject(contacts));
        }

        public byte[] GetJavaMediaDataBean(MediaData mediaData)
        {
            string requestUrl = string.Format(AdHttpRequestURLManager.getInstance().requestJavaMediaDataURL, _requestIP);
            // Posts one MediaData as JSON and returns the raw reply bytes.
            return _clientExtend.RequestHttpByteData(requestUrl, 10000, "POST", Core.Json.JsonConvert.SerializeObject(mediaData));
        }

        public bool Islogin()
        {
            bool bIsLogin = false;
            string requestUrl = string.Format(AdHttpRequestURLManager.getInstance().requestWhatsAppIsLoginURL, _requestIP);
            CheckInstallResultData resultData = Json.JsonConvert.DeserializeObject<CheckInstallResultData>(_clientExtend.RequestHttpData(requestUrl, 10000, "GET", null));
            if (resultData != null)
            {
                bIsLogin = resultData.code == 1;
            }
            return bIsLogin;
        }

        public bool AppConnected()
        {
            try
            {
                // Any reply that parses into device info counts as connected; any exception gives
                // false.
                AdHttpRequestDeviceInfoTrack info = DllRegSvrLibrary.Serializa.SerializerHelper.DeserializeObject<AdHttpRequestDeviceInfoTrack>(_clientExtend.RequestHttpData(string.Format(AdHttpRequestURLManager.getInstance().requestDeviceInfoURL, _requestIP), 10000, "GET", ""));
                return info != null;
            }
            catch
            {
                return false;
            }
        }

        public int UnPackWhatsapp(string password)
        {
            UnPackRequestBean requestBean = new UnPackRequestBean();
            requestBean.password = password;
            string requestUrl = string.Format(AdHttpRequestURLManager.getInstance().requestUnPackWhatsAppURL, _requestIP);
            string value = _clientExtend.RequestHttpData(requestUrl, 10000, "POST", DllRegSvrLibrary.Serializa.SerializerHelper.SerializerObject(requestBean));
            // "007" maps to 0 as in CheckWhatsAppInstall; otherwise the reply's status is
            // returned, and 404 means the reply could not be read.
            if (value == "007")
            {
                return 0;
            }
            UnPackStatusBean resultData = DllRegSvrLibrary.Serializa.SerializerHelper.DeserializeObject<UnPackStatusBean>(value);
            if (resultData != null)
            {
                return resultData.status;
            }
            return 404;
        }
        public int UnPackWhatsAppStatus()
        {
            string requestUrl = string.Format(AdHttpRequestURLManager.getInstance().requestUnPackWhatsAppStatusURL, _requestIP);
            string value = _clientExtend.RequestHttpData(requestUrl, 10000, "GET", "");
            if (value == "007")
            {
                return 0;
            }
            UnPackStatusBean resultData = DllRegSvrLibrary.Serializa.SerializerHelper.DeserializeObject<UnPackStatusBean>(value);
            if (resultData != null)
            {
                return resultData.status;
            }
            // This status check returns -101, not 404, for an unreadable reply.
            return -101;
        }
    }
}
