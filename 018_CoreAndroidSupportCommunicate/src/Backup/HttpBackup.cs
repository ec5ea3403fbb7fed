/*
 * Fetches raw backup data for one data category from an Android device over HTTP. The URL template
 * is picked by category and formatted with the device IP. The class stands alone rather than
 * deriving from BaseHttpCommunicate, and each request goes through a new HttpReqNetClientExtend
 * whose bytes are returned as they come.
 */
using Core.AndroidSupport.Utility;
using calriVio.HttpLib;
using Project.Enums;
using System;
using System.Diagnostics;

namespace Core.AndroidSupport.Communicate.Backup
{
    /// <summary>
    /// Holds only the device IP; every call builds its own client.
    /// </summary>
    public class HttpBackup
    {
        private string _requestIP = "";

        public HttpBackup(string requestIP)
        {
            _requestIP = requestIP;
        }

        /// <summary>
        /// isQueryDeleteData matters only for PHOTO. When it is false, photos are posted with an
        /// isDelete value of false instead of being fetched with a plain GET.
        /// </summary>
        public byte[] Query(Project.Enums.Data.DataCategory dataTypeEnum, Boolean isQueryDeleteData)
        {
            Trace.TraceInformation(string.Format("begin query {0}", dataTypeEnum.ToString()));

            string methodUrl = "";
            // SIMCONTACT maps to requestSimContactURL and APPDATA to requestBackupAppURL, so the
            // template names do not line up one to one with the categories.
            switch (dataTypeEnum)
            {
                case Project.Enums.Data.DataCategory.APP:
                    methodUrl = AdHttpRequestURLManager.getInstance().requestBackupApkURL;
                    break;
                case Project.Enums.Data.DataCategory.AUDIO:
                    methodUrl = AdHttpRequestURLManager.getInstance().requestBackupAudioURL;
                    break;
                case Project.Enums.Data.DataCategory.RINGTONE:
                    methodUrl = AdHttpRequestURLManager.getInstance().requestBackupRingtoneURL;
                    break;
                case Project.Enums.Data.DataCategory.PHOTO:
                    methodUrl = AdHttpRequestURLManager.getInstance().requestBackupPhotoURL;
                    break;
                case Project.Enums.Data.DataCategory.VIDEO:
                    methodUrl = AdHttpRequestURLManager.getInstance().requestBackupVideoURL;
                    break;
                case Project.Enums.Data.DataCategory.CALENDAR:
                    methodUrl = AdHttpRequestURLManager.getInstance().requestBackupCalendarURL;
                    break;
                case Project.Enums.Data.DataCategory.CALLLOG:
                    methodUrl = AdHttpRequestURLManager.getInstance().requestBackupCallLogURL;
                    break;
                case Project.Enums.Data.DataCategory.CONTACT:
                    methodUrl = AdHttpRequestURLManager.getInstance().requestBackupContactURL;
                    break;
                case Project.Enums.Data.DataCategory.SIMCONTACT:
                    methodUrl = AdHttpRequestURLManager.getInstance().requestSimContactURL;
                    break;
                case Project.Enums.Data.DataCategory.DOCUMENT:
                    methodUrl = AdHttpRequestURLManager.getInstance().requestBackupDocumentURL;
                    break;
                case Project.Enums.Data.DataCategory.MESSAGE:
                    methodUrl = AdHttpRequestURLManager.getInstance().requestBackupMessageURL;
                    break;
                case Project.Enums.Data.DataCategory.ZIP:
                    methodUrl = AdHttpRequestURLManager.getInstance().requestBackupZipURL;
                    break;
                case Project.Enums.Data.DataCategory.BOOK:
                    methodUrl = AdHttpRequestURLManager.getInstance().requestBackupBookURL;
                    break;
                case Project.Enums.Data.DataCategory.APPDATA:
                    methodUrl = AdHttpRequestURLManager.getInstance().requestBackupAppURL;
                    break;
                case Project.Enums.Data.DataCategory.OTHER:
                    methodUrl = AdHttpRequestURLManager.getInstance().requestBackupFilesURL;
                    break;
                default:
                    // Unlisted categories are only logged here. methodUrl stays empty and the
                    // method goes on to the request below.
                    Trace.WriteLine(String.Format("category {0} is not support to query", dataTypeEnum.ToString()));
                    break;
            }

            string backupURL = String.Format(methodUrl, this._requestIP);

            if (dataTypeEnum == Project.Enums.Data.DataCategory.OTHER)
            {
                // OTHER is posted with a fixed parentId body naming the /storage/emulated/0/ path.
                string request = "{\"parentId\":\"/storage/emulated/0/\"}";
                // All three requests pass a timeout of 600000, sixty times the 10000 used by the
                // per-item requests in the other classes.
                return RequestHttpByteData(backupURL, 600000, "Post", request);
            }
            else if(!isQueryDeleteData && dataTypeEnum == Project.Enums.Data.DataCategory.PHOTO)
            {
                return RequestHttpByteData(backupURL, 600000, "Post", "{\"isDelete\":\"false\"}");
            }
            // Every other category, and PHOTO with isQueryDeleteData true, is a GET with an empty
            // body.
            return RequestHttpByteData(backupURL, 600000, "Get", "");
        }

        public byte[] RequestHttpByteData(string url, int timeOut, string requestMethod = "", string requestData = "")
        {
            // A new client is created for every request.
            HttpReqNetClientExtend httpReq = new HttpReqNetClientExtend();
            return httpReq.RequestHttpByteData(url, timeOut, requestMethod, requestData);
        }
    }
}
