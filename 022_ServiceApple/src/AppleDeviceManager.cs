/*
 * Keeps a process-wide registry of connected devices, keyed by SerialNumber, and raises connect
 * and disconnect events on the thread pool. The internal AddDevice and RemoveDevice create and
 * dispose the AppleDevice wrappers. GetDeviceBackupPath lets the data loaders find a device's
 * backup folder through the singleton.
 */
using GarviVo;
using GarviVo.Parsers.Photo;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;

namespace Service.Apple
{
    /// <summary>
    /// Apple设备管理对象
    /// </summary>
    public class AppleDeviceManager
    {
        private static AppleDeviceManager _instance;
        private static object _lockInit = new object();

        /// <summary>
        /// 设备列表
        /// </summary>
        ConcurrentDictionary<string, AppleDevice> DeviceList;

        private AppleDeviceManager()
        {
            DeviceList = new ConcurrentDictionary<string, AppleDevice>();
        }

        /// <summary>
        /// Apple设备管理对象
        /// </summary>
        public static AppleDeviceManager Instance
        {
            get
            {
                // Lazy double-checked creation: the outer check avoids the lock after the first
                // call, and the inner check stops two racing callers from each building an
                // instance.
                if (_instance == null)
                {
                    lock (_lockInit)
                    {
                        if (_instance == null)
                        {
                            _instance = new AppleDeviceManager();
                        }
                    }
                }

                return _instance;
            }
        }

        /// <summary>
        /// 设备插入
        /// </summary>
        public event Action<AppleDevice> EDeviceConnected;

        /// <summary>
        /// 设备移除
        /// </summary>
        public event Action<AppleDevice> EDeviceDisconnected;

        internal void AddDevice(ZenteVan pod)
        {
            string serialNumber = pod.DeviceInfo.SerialNumber;
            if (string.IsNullOrEmpty(serialNumber))
            {
                Trace.TraceWarning("device serial number is empty while add to list");
                return;
            }
            AppleDevice device = new AppleDevice(pod);
            // TryAdd rejects a serial that is already present. A repeated add keeps the first
            // wrapper, discards the one just built and raises no second connected event.
            if (this.DeviceList.TryAdd(serialNumber, device))
            {
                // Invoked on the thread pool, so AddDevice returns without waiting and subscribers
                // run on another thread.
                Task.Run(() => { this.EDeviceConnected?.Invoke(device); });
            }
        }

        internal void RemoveDevice(string serialNumber)
        {
            if (string.IsNullOrEmpty(serialNumber))
                return;
            AppleDevice device;
            if (this.DeviceList.TryRemove(serialNumber, out device))
            {
                // Photo caches for the serial are cleared only when the device was actually in the
                // list.
                PhotoManage.getInstence().RemovePhotoDataCaches(serialNumber);
                device.Dispose();
                Trace.TraceInformation("device <" + serialNumber + "> is removed");
                Task.Run(() => { this.EDeviceDisconnected?.Invoke(device); });
            }
        }

        public AppleDevice GetAppleDevice(string serialNumber)
        {
            AppleDevice device = null;
            if (string.IsNullOrEmpty(serialNumber))
                device = DeviceList.FirstOrDefault().Value;
            else
                this.DeviceList.TryGetValue(serialNumber, out device);
            return device;
        }

        internal string GetDeviceBackupPath(string serialNumber)
        {
            AppleDevice device;
            // A null serial makes ConcurrentDictionary throw ArgumentNullException. An unknown
            // serial returns String.Empty, which the backup-based loaders treat as having no
            // backup.
            if (this.DeviceList.TryGetValue(serialNumber, out device))
                return device.ExistsBackupPath;
            return string.Empty;
        }
    }
}
