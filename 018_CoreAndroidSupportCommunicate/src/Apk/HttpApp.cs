using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Core.AndroidSupport.Model;
using Core.AndroidSupport.Utility;
using DllRegSvrLibrary.Serializa;

namespace Core.AndroidSupport.Communicate.Apk
{
    /// <summary>
    /// App channel to the phone: uninstalls apps by package name and installs apk files, which
    /// the helper app hands to the phone's installer.
    /// </summary>
    public class HttpApp : BaseHttpCommunicate
    {
        private const int apkCategory = 9;

        public HttpApp(string requestIP) : base(requestIP)
        {
        }

        /// <summary>
        /// deleteObject is the list of package names; the phone's answer is returned, "-1" when
        /// the request fails.
        /// </summary>
        public override string Delete(object deleteObject)
        {
            try
            {
                var requestUrl = string.Format(AdHttpRequestURLManager.getInstance().requestAppDelURL, _requestIP);
                return RequestHttpData(requestUrl, 60000, RequsetType.POST.ToString(), SerializerHelper.SerializerObject(deleteObject), true);
            }
            catch (Exception ex)
            {
                Trace.TraceWarning("uninstall apps failed: " + ex.Message);
                return "-1";
            }
        }

        /// <summary>
        /// Uploads the apk; the outcome is reported through SingleTransferSuccessEvent or
        /// ImportFailedEvent.
        /// </summary>
        public void InstallApk(string apkPath)
        {
            var entity = new ImportRequestEntity
            {
                requestUrl = string.Format(AdHttpRequestURLManager.getInstance().requestApkUploadURL, _requestIP),
                ip = _requestIP,
                sourceUrl = apkPath
            };
            entity.attributes.Add("sessionId", GenerateSessionIdCode());
            entity.attributes.Add("fileName", Path.GetFileName(apkPath));
            entity.attributes.Add("size", new FileInfo(apkPath).Length.ToString());
            ImportHttpData(new List<ImportRequestEntity> { entity }, apkCategory);
        }
    }
}
