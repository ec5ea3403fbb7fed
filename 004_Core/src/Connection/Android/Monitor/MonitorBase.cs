/*
 * Base class for device monitors that turns a detected AdbDevice into a live connection;
 * subclasses supply StartMonitor and StopMonitor. CreateConnection publishes a connecting event,
 * then fetches the device's info over HTTP through GetDeviceInfo with retries. On failure it marks
 * the device GetInfoFailed and publishes a failure; on success it opens a ConnectionSocket, marks
 * the device Connected and publishes success. Both outcomes are also recorded with SubmitTracing.
 */
using Core.AndroidConnect.New.Monitor;
using Core.Connection.Android.Enums;
using Core.Connection.Android.Model.Args;
using Core.Json;
using Project.AndroidData.Connect;
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

namespace Core.Connection.Android.Monitor
{
    internal abstract class MonitorBase
    {
        #region Field
        public ConnectedType _connectType;
        #endregion // Field

        #region Constructor
        public MonitorBase(ConnectedType connectedType)
        {
            _connectType = connectedType;
        }
        #endregion // Constructor

        #region Method
        internal abstract void StartMonitor();
        internal abstract void StopMonitor();

        /// <summary>
        /// 创建与device的通讯
        /// </summary>
        protected void CreateConnection(AdbDevice device, ref bool isKillDeviceApp)
        {
            // reTry-- >= 0 tests 3, 2, 1 and 0, so up to four requests are made. Each failure
            // other than the kill case waits 300 ms inside GetDeviceInfo.
            const int retryCount = 3;
            int reTry = retryCount;

            // Started without awaiting, so connecting handlers run on the thread pool alongside
            // the requests below.
            ConnectionService.PublishConnectingEventAsync(new ArgsConnecting() { Device = device, Type = ConnectingType.GetDeviceInfo });
            while (reTry-- >= 0)
            {
                if (GetDeviceInfo(device, ref isKillDeviceApp))
                {
                    break;
                }
                else
                {
                    // When GetDeviceInfo asks for an app kill, the method returns at once, leaving
                    // Status unchanged and publishing no failure, so the caller must act on
                    // isKillDeviceApp.
                    if (isKillDeviceApp)
                    {
                        return;
                    }
                }
            }

            // DeviceInfo is tested rather than the loop result, which also catches a response that
            // deserialized to null.
            if (null == device.DeviceInfo)
            {
                device.Status = DeviceStatus.GetInfoFailed;
                ConnectionService.PublishConnectFailedEventAsync(new ArgsConnectFailed() { Device = device, Type = ConnectFailedType.GetDeviceInfoFailed });
                device.SubmitTracing("Android Connection Result", "Result: Failure, Get Device Info Failed");
                return;
            }
            else
            {
                // Connect binds at run time through dynamic. The Connected status set next is set
                // again by PublishConnectedEventAsync.
                device.WebSocket = new ConnectionSocket(device);
                ((dynamic)device.WebSocket).Connect();
                device.Status = DeviceStatus.Connected;
                ConnectionService.PublishConnectedEventAsync(new ArgsConnected() { Device = device });
                device.SubmitTracing("Android Connection Result", "Result: Success");
            }
        }

        /// <summary>
        /// Sends a GET to /deviceinfo on the device IP, reads the body as UTF-8, stores the
        /// deserialized DeviceInfo on the device and returns true. isKillApp is only ever set to
        /// true here, so callers must start it as false.
        /// </summary>
        internal bool GetDeviceInfo(AdbDevice device, ref bool isKillApp)
        {
            bool ret = false;
            try
            {
                var httpWebRequest = (HttpWebRequest)WebRequest.Create($"http://{device.IP}/deviceinfo");
                using (var httpResponse = httpWebRequest.GetResponse())
                {
                    var stream = httpResponse.GetResponseStream();
                    string memo;
                    using (var sr = new StreamReader(stream, Encoding.UTF8))
                    {
                        memo = sr.ReadToEnd();
                    }
                    device.DeviceInfo = JsonConvert.DeserializeObject<DeviceInfo>(memo);
                }

                ret = true;
            }
            catch (Exception e)
            {
                // This one HResult asks the caller to kill the app and retry, and returns without
                // the 300 ms pause.
                if (e.HResult == -2146233079)
                {
                    isKillApp = true;
                    System.Diagnostics.Trace.TraceWarning($"get device info failed, retry after kill app");
                    return ret;
                }

                System.Diagnostics.Trace.TraceWarning($"get device info exception: {e.Message}");
                Thread.Sleep(300);
            }

            return ret;
        }
        #endregion // Method
    }
}
