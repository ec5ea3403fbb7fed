/*
 * Holds one shared set of descriptive strings about the application and the device for the
 * analytics code. The private constructor runs Init once, which fills the product name and version
 * from SoftwareInfo and sets UA_APP_ID to the volume serial number of drive C:. Init also sets a
 * fixed TID and builds the user-agent string through a new UserAgent object. DeviceVersion,
 * IsRoot, DeviceMod, Brand and ScreenName are not set here and stay null or empty until callers
 * assign them. GetInstance creates the object on its first call and returns that same object
 * afterwards.
 */
using System;
using System.Management;
using ToolsHelper.RegisterInfo;

namespace ToolsHelper.GoogleTracing
{
    public class CommonInfo
    {

        private string _UA_APP_NAME = "AnyDroid";
        private string _userAgent = "";
        private string _productDetailName = "";
        private string _screenName = "";
        private string _productVersion = "";
        private string _UA_APP_ID;
        private string _UA_APP_VERSION;
        private string _TID;
        private string _deviceVersion;
        private string _isRoot;
        private string _deviceMod;
        private string _brand;

        private static CommonInfo _instance;

        public string UA_APP_ID
        {
            get { return _UA_APP_ID; }
            set { _UA_APP_ID = value; }
        }
        public string UA_APP_VERSION
        {
            get { return _UA_APP_VERSION; }
            set { _UA_APP_VERSION = value; }
        }
        public string UA_APP_NAME
        {
            get { return _UA_APP_NAME; }
            set { _UA_APP_NAME = value; }
        }
        public string TID
        {
            get { return _TID; }
            set { _TID = value; }
        }
        public string UserAgent
        {
            get { return _userAgent; }
            set { _userAgent = value; }
        }
        public string DeviceVersion
        {
            get { return _deviceVersion; }
            set { _deviceVersion = value; }
        }
        public string IsRoot
        {
            get { return _isRoot; }
            set { _isRoot = value; }
        }
        public string DeviceMod
        {
            get { return _deviceMod; }
            set { _deviceMod = value; }
        }
        public string Brand
        {
            get { return _brand; }
            set { _brand = value; }
        }

        public string ProductDetailName
        {
            get { return _productDetailName; }
            set { _productDetailName = value; }
        }

        public string ScreenName
        {
            get { return _screenName; }
            set { _screenName = value; }
        }

        public string ProductVersion
        {
            get { return _productVersion; }
            set { _productVersion = value; }
        }

        private void Init()
        {
            ProductDetailName = SoftwareInfo.ProductDetailName;
            // UA_APP_ID comes from GetComputerCpuID, so it holds the C: volume serial number, or
            // an empty string when the WMI query fails.
            UA_APP_ID = GetComputerCpuID();
            UA_APP_VERSION = SoftwareInfo.VersionNumber;
            TID = "UA-00000000-0";
            UserAgent ua = new UserAgent();
            // The explicit this. reaches the UserAgent property, while the declaration above uses
            // the type of the same name.
            this.UserAgent = ua.GetUserAgent();
        }

        /// <summary>
        /// 获取硬盘ID
        /// </summary>
        /// <returns></returns>
        public string GetComputerCpuID()
        {
            // Despite the method name, the value read is the VolumeSerialNumber of logical disk
            // C:, trimmed. Any exception, including a null property value reaching ToString,
            // yields an empty string.
            string strCPUID = "";
            try
            {
                ManagementObject disk = new ManagementObject("win32_logicaldisk.deviceid=\"c:\"");
                strCPUID = disk.Properties["VolumeSerialNumber"].Value.ToString().Trim();
            }
            catch
            {
                return "";
            }

            return strCPUID;
        }

        public static CommonInfo GetInstance()
        {
            if (_instance == null)
            {
                _instance = new CommonInfo();
            }
            return _instance;
        }

        /// <summary>
        /// Private, so instances come only from GetInstance. Init runs before the instance is
        /// stored in _instance.
        /// </summary>
        private CommonInfo()
        {
            Init();
        }
    }
}
