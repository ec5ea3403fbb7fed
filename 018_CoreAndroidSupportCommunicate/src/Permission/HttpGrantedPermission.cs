/*
 * Asks a connected phone over HTTP to grant a fixed set of runtime permissions and to change or
 * restore the default SMS app. Default-SMS-app calls go to an HttpSMS built for the same address
 * that is passed to the base constructor. The permission request goes through the inherited
 * RequestHttpData with the inherited _requestIP. The permission outcome is reported twice: as an
 * int return value and as a status string through PermissionResultEvent. The data-transfer
 * overrides inherited from BaseHttpCommunicate return fixed empty, false or default values here.
 */
using Core.AndroidSupport.Communicate.SMS;
using Core.AndroidSupport.Model;
using Core.AndroidSupport.Utility;
using Core.Json;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace Core.AndroidSupport.Communicate.Permission
{
    public class HttpGrantedPermission : BaseHttpCommunicate
    {
        private HttpSMS _httpSMS;
        private CancellationTokenSource _cts;
        public delegate void PermissionResultHandler(string resultStr);
        /// <summary>
        /// CheckDevicePermisson raises this with its status string ("0000", "0003" or empty),
        /// unless an exception is caught before the raise.
        /// </summary>
        public event PermissionResultHandler PermissionResultEvent;
        EventWaitHandle _eventWait = new EventWaitHandle(false, EventResetMode.ManualReset);
        public HttpGrantedPermission(string IPAddressPort)
            : base(IPAddressPort)
        {
            _httpSMS = new HttpSMS(IPAddressPort);
        }

        /// <summary>
        /// This is true when the reply is null or reports isDefaultSMSApp as false, so a missing
        /// reply reads the same as a false flag.
        /// </summary>
        public bool IsSystemAppIsDefault
        {
            get
            {
                HttpDefaultSMSAppTrack t = _httpSMS.IsDefaultSMSApp();
                return !(t != null && t.isDefaultSMSApp);
            }
        }

        /// <summary>
        /// A null reply counts as success; the result is false only when a reply arrives with
        /// setDefaultSMSApp false.
        /// </summary>
        public bool ReplaceSystemApp()
        {
            HttpSetDefaultSMSAppTrack t = _httpSMS.SetDefaultSMSApp();
            return t == null || t.setDefaultSMSApp;
        }

        /// <summary>
        /// As with ReplaceSystemApp, a null reply counts as success and only a reply with
        /// resetDefaultSMSApp false gives false.
        /// </summary>
        public bool ResetSystemApp()
        {
            HttpResetDefaultSMSAppTrack t = _httpSMS.ResetDefaultSMSApp();
            return t == null || t.resetDefaultSMSApp;
        }

        /// <summary>
        /// Returns 0 when the phone reports the permissions available and 3 when there is no parsed
        /// reply. Otherwise it returns -1, which covers a reply with available false and an
        /// exception caught before a status is set.
        /// </summary>
        public int CheckDevicePermisson()
        {
            int result = - 1;
            string resultStr = "";
            try
            {
                // Ten permission ids, taken from the enum names, are serialized into a single JSON
                // POST body.
                HttpRequestPermissionTrack t = new HttpRequestPermissionTrack()
                {
                    permissions = new List<HttpRequestPermissionItemTrack>()
                };
                t.permissions.Add(new HttpRequestPermissionItemTrack() { id = HttpPermissionEnum.READ_EXTERNAL_STORAGE.ToString() });
                t.permissions.Add(new HttpRequestPermissionItemTrack() { id = HttpPermissionEnum.CAMERA.ToString() });
                t.permissions.Add(new HttpRequestPermissionItemTrack() { id = HttpPermissionEnum.READ_CALENDAR.ToString() });
                t.permissions.Add(new HttpRequestPermissionItemTrack() { id = HttpPermissionEnum.READ_CALL_LOG.ToString() });
                t.permissions.Add(new HttpRequestPermissionItemTrack() { id = HttpPermissionEnum.READ_CONTACTS.ToString() });
                t.permissions.Add(new HttpRequestPermissionItemTrack() { id = HttpPermissionEnum.READ_SMS.ToString() });
                t.permissions.Add(new HttpRequestPermissionItemTrack() { id = HttpPermissionEnum.WRITE_CALENDAR.ToString() });
                t.permissions.Add(new HttpRequestPermissionItemTrack() { id = HttpPermissionEnum.WRITE_CALL_LOG.ToString() });
                t.permissions.Add(new HttpRequestPermissionItemTrack() { id = HttpPermissionEnum.WRITE_CONTACTS.ToString() });
                t.permissions.Add(new HttpRequestPermissionItemTrack() { id = HttpPermissionEnum.WRITE_EXTERNAL_STORAGE.ToString() });

                string tStr = JsonConvert.SerializeObject(t);
                string requestUrl = string.Format(AdHttpRequestURLManager.getInstance().requestPermissionURL, _requestIP);
                string str = RequestHttpData(requestUrl, 10000, "POST", tStr, false);
                HttpRequestPermissionResultTrack revived = null;
                // The replies "001" and "007" are never parsed, so revived stays null and the
                // method ends up returning 3.
                if (str != "001" && str != "007")
                {
                    //正常的结果返回0000
                    revived = JsonConvert.DeserializeObject<HttpRequestPermissionResultTrack>(str);
                }
                // Order matters here. A null revived first gets "0000" from the else branch, and
                // the next check overwrites that with "0003". For example, reply "007" gives
                // revived null, then resultStr "0003", then a return of 3. A parsed reply with
                // available false leaves resultStr empty, so the method returns -1.
                if (revived != null && !revived.available)
                {
                    //主动授权失败
                    Trace.TraceInformation("CheckDevicePermisson:" + resultStr);
                }
                else
                {
                    resultStr = "0000";
                    Trace.TraceInformation("CheckDevicePermisson:" + resultStr);
                }
                if (revived == null)
                {
                    resultStr = "0003";
                    Trace.TraceInformation("CheckDevicePermisson no respones:" + resultStr);
                }
                if (PermissionResultEvent != null)
                {
                    PermissionResultEvent(resultStr);
                }
            }
            catch (Exception e)
            {
                // Exceptions are only traced. The mapping below still runs on whatever resultStr
                // holds, which is empty if the failure came before the status was set.
                Trace.TraceInformation("request permission exception:" + e.Message);
            }
            if (resultStr == "0000")
            {
                result = 0;
            }
            else if (resultStr == "0003")
            {
                result = 3;
            }
            return result;
        }
        public override T Query<T>()
        {
            return default(T);
        }

        public override string Export(string targetPath, object exportObject)
        {
            return "";
        }

        public override string Import(object importObject)
        {
            return "";
        }

        public override string Delete(object deleteObject)
        {
            return "";
        }

        public override bool EraseDevice()
        {
            return false;
        }
        public override void StopQuery()
        {
        }
    }
}
