/*
 * Fetches a connected device's info as JSON over HTTP from the device's IP, stores it on that
 * device's AdbDevice entry, and retries after failures.
 */
using Core.Json;
using Project.AndroidData.Connect;
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

namespace Core.AndroidConnect.New.Info
{
    public class DeviceInfoGet
    {
        /// <summary>
        /// This field is shared by every call on this instance and is never reset, so the three
        /// retries are a budget for the object's whole lifetime rather than for each call.
        /// </summary>
        private int retryCheckAdb = 3;
        /// <summary>
        /// 获取机型
        /// </summary>
        /// <returns></returns>
        public bool GetDeviceInfo(string serialNumber)
        {
            bool exist = false;
            try
            {
                // Throws KeyNotFoundException when the serial is not among the connected devices,
                // and that exception is caught and retried like a network error.
                using (WebResponse response = WebRequest.Create($"http://{DeviceConnection._adbDevices[serialNumber].IP}/deviceinfo").GetResponse())
                {
                    StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8);
                    String responseContent = reader.ReadToEnd();
                    DeviceInfo deviceInfo = JsonConvert.DeserializeObject<DeviceInfo>(responseContent);
                    DeviceConnection._adbDevices[serialNumber].DeviceInfo = deviceInfo;
                    exist = true;
                }
            }
            catch (Exception e)
            {
                Trace.TraceError(e.Message);
                // Any exception is logged, then retried after one second while budget remains. For
                // example, a fresh instance makes up to four attempts before returning false, and
                // a later call on the same instance gets no retries.
                if (retryCheckAdb > 0)
                {
                    retryCheckAdb--;
                    Thread.Sleep(1000);
                    return GetDeviceInfo(serialNumber);
                }
            }
            return exist;
        }
    }
}
