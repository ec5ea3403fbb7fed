using System;
using System.Diagnostics;
using Core.AndroidSupport.Model;
using Core.AndroidSupport.Utility;
using DllRegSvrLibrary.Serializa;

namespace Core.AndroidSupport.Communicate.SMS
{
    /// <summary>
    /// Message channel to the phone: deletes messages and switches the default messaging app,
    /// which the phone requires before messages can be written or deleted.
    /// </summary>
    public class HttpSMS : BaseHttpCommunicate
    {
        public HttpSMS(string requestIP) : base(requestIP)
        {
        }

        /// <summary>
        /// deleteObject maps "&lt;id&gt;:SMS" or "&lt;id&gt;:MMS" to 1 for each message to delete; the
        /// phone's answer is returned.
        /// </summary>
        public override string Delete(object deleteObject)
        {
            var requestUrl = string.Format(AdHttpRequestURLManager.getInstance().requestSMSDelURL, _requestIP);
            return RequestHttpData(requestUrl, 10000, RequsetType.POST.ToString(), SerializerHelper.SerializerObject(deleteObject), true);
        }

        public HttpDefaultSMSAppTrack IsDefaultSMSApp()
        {
            return Ask<HttpDefaultSMSAppTrack>(AdHttpRequestURLManager.getInstance().requestIsDefaultSMSAppURL);
        }

        public HttpSetDefaultSMSAppTrack SetDefaultSMSApp()
        {
            return Ask<HttpSetDefaultSMSAppTrack>(AdHttpRequestURLManager.getInstance().requestSetDefaultSMSAppURL);
        }

        public HttpResetDefaultSMSAppTrack ResetDefaultSMSApp()
        {
            return Ask<HttpResetDefaultSMSAppTrack>(AdHttpRequestURLManager.getInstance().requestResetDefaultSMSAppURL);
        }

        /// <summary>
        /// The phone waits for its user to answer, so the timeout is long; no usable answer gives null.
        /// </summary>
        private T Ask<T>(string urlFormat) where T : class
        {
            try
            {
                return SerializerHelper.DeserializeObject<T>(RequestHttpData(string.Format(urlFormat, _requestIP), 60000, RequsetType.POST.ToString(), "", true));
            }
            catch (Exception ex)
            {
                Trace.TraceWarning("request <" + urlFormat + "> failed: " + ex.Message);
                return null;
            }
        }
    }
}
