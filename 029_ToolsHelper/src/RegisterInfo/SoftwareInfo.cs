using System.Collections.Generic;
using System.Reflection;

namespace ToolsHelper.RegisterInfo
{
    /// <summary>
    /// The running program's settings that the libraries share: its folder name, language,
    /// version, the configuration service addresses and the paths of the Apple components that
    /// the connection code loads. The program sets them at start; the static ones are read
    /// everywhere, the instance ones by the iPhone connection.
    /// </summary>
    public class SoftwareInfo
    {
        private static readonly object syncLock = new object();
        private static SoftwareInfo _instance;

        /// <summary>
        /// Folder name of the program under the temp and application data folders.
        /// </summary>
        public static string RunIncName = "PhoneSuite";

        public static string CurrentLang = "en";

        public static string ProductDetailName = "";

        public static string VersionNumber = typeof(SoftwareInfo).Assembly.GetName().Version.ToString();

        /// <summary>
        /// Configuration service addresses, tried in order (CommonTools.GetServiceAddress).
        /// </summary>
        public static List<string> CalrivioConfigList = new List<string>();

        /// <summary>
        /// Configuration service address used when the list gives none; points at this machine.
        /// </summary>
        public static string DefCigPath = "http://localhost/";

        /// <summary>
        /// Log folder of the Apple mobile device component.
        /// </summary>
        public static string CalrivioDevicePath = "";

        public string CoreFoundationDevicePath { get; set; } = "";

        public string AirTrafficHostDllPath { get; set; } = "";

        public string iTunesMobileDeviceDllPath { get; set; } = "";

        public string AthSetupPath { get; set; } = "";

        private SoftwareInfo()
        {
        }

        public static SoftwareInfo getInstence()
        {
            if (_instance == null)
            {
                lock (syncLock)
                {
                    if (_instance == null)
                    {
                        _instance = new SoftwareInfo();
                    }
                }
            }
            return _instance;
        }
    }
}
