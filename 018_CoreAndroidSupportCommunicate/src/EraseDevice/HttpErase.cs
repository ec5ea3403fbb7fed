/*
 * Sends reset requests to one phone address. Each method formats a URL template with that address
 * and POSTs an empty body through a fresh HttpSMS, passing 500 and false. Any exception is
 * swallowed, so callers get neither a result nor an error.
 */
using Core.AndroidSupport.Utility;
using System;
using Core.AndroidSupport.Communicate.SMS;

namespace Core.AndroidSupport.Communicate.EraseDevice
{
    public class HttpErase
    {
        string requestIP;
        /// <summary>
        /// The address given here fills every URL template and also builds each HttpSMS.
        /// </summary>
        public HttpErase(string _requestIP)
        {
            this.requestIP = _requestIP;
        }
        public void HttpRequestResetDevice()
        {
            BaseHttpCommunicate httpBase = new HttpSMS(requestIP);
            try
            {
                string requestUrlFormat = string.Format(AdHttpRequestURLManager.getInstance().requestResetURL, requestIP);
                httpBase.RequestHttpData(requestUrlFormat, 500, "POST", "", false);
            }
            catch (Exception) { }
            finally
            {
                httpBase = null;
            }
        }
        /// <summary>
        /// This runs the same flow as HttpRequestResetDevice, but uses the requestResetNewURL
        /// template.
        /// </summary>
        public void HttpRequestResetNewDevice()
        {
            BaseHttpCommunicate httpBase = new HttpSMS(requestIP);
            try
            {
                string requestUrlFormat = string.Format(AdHttpRequestURLManager.getInstance().requestResetNewURL, requestIP);
                httpBase.RequestHttpData(requestUrlFormat, 500, "POST", "", false);
            }
            catch (Exception) { }
            finally
            {
                httpBase = null;
            }
        }
    }
}
