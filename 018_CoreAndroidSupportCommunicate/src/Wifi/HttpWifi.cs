using System;
using System.Diagnostics;
using Core.AndroidSupport.Communicate.Wifi.entity;
using Core.AndroidSupport.Utility;

namespace Core.AndroidSupport.Communicate.Wifi
{
    /// <summary>
    /// Adds Wi-Fi networks to the phone through its helper app.
    /// </summary>
    public class HttpWifi : BaseHttpCommunicate
    {
        public HttpWifi(string requestIP)
            : base(requestIP)
        {
        }

        /// <summary>
        /// Sends the network as JSON; true when the phone answers "0000" (it saved it).
        /// </summary>
        public bool InsertWifi(WifiInfo wifiInfo)
        {
            try
            {
                string requestUrl = string.Format(AdHttpRequestURLManager.getInstance().requestWifiInsertURL, _requestIP);
                string requestData = DllRegSvrLibrary.Serializa.SerializerHelper.SerializerObject(wifiInfo);
                return RequestHttpData(requestUrl, 10000, RequsetType.POST.ToString(), requestData, true).Trim() == "0000";
            }
            catch (Exception ex)
            {
                Trace.TraceWarning("insert wifi <" + wifiInfo?.name + "> failed: " + ex.Message);
                return false;
            }
        }
    }
}
