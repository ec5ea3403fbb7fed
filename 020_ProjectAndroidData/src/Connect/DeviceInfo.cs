/*
 * Plain data holders for device details: identity and capability values kept as strings, plus a
 * list of storage entries that each give kind, sizes, root path and description. They hold no
 * logic, so values stay exactly as callers set them.
 */
using System.Collections.Generic;

namespace Project.AndroidData.Connect
{
    public class DeviceInfo
    {
        public string androidVersion { get; set; }

        public string deviceBrand { get; set; }

        public string deviceModel { get; set; }

        public string deviceName { get; set; }

        public string screenSize { get; set; }

        public string appStore { get; set; }

        public string deviceFirm { get; set; }

        public string imei { get; set; }

        /// <summary>
        /// isRoot is a string rather than a bool, so any text a caller stores is kept unchanged.
        /// </summary>
        public string isRoot { get; set; }

        public string pathDir { get; set; }

        public string phoneNumber { get; set; }

        public string wifiState { get; set; }

        public string subPlatform { get; set; }

        public List<StorageData> storageDataList { get; set; }
    }

    public class StorageData
    {
        public string storageKind { get; set; }

        public long totalSize { get; set; }

        public long available { get; set; }

        public string rootPath { get; set; }

        public string description { get; set; }
    }
}
