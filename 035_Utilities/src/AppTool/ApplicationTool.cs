using System;
using System.IO;

namespace Utilities.AppTool
{
    /// <summary>
    /// Folders the program keeps its working files in.
    /// </summary>
    public static class ApplicationTool
    {
        /// <summary>
        /// Set at start from the settings: true on the program's first run.
        /// </summary>
        public static bool IsFristOpen { get; set; }

        /// <summary>
        /// Set from the update configuration: whether the live chat may be offered.
        /// </summary>
        public static bool showLiveChat { get; set; }

        /// <summary>
        /// The folder for short-lived files, made if missing.
        /// </summary>
        public static string GetApplicationCachePath()
        {
            string path = Path.Combine(Path.GetTempPath(), AppDomain.CurrentDomain.FriendlyName + ".Cache");
            Directory.CreateDirectory(path);
            return path;
        }

        /// <summary>
        /// Deletes what the cache folder holds; files still in use are left.
        /// </summary>
        public static void ClearCachePath()
        {
            var cache = new DirectoryInfo(GetApplicationCachePath());
            foreach (var file in cache.GetFiles())
            {
                try
                {
                    file.Delete();
                }
                catch (IOException)
                {
                }
                catch (UnauthorizedAccessException)
                {
                }
            }
        }

        /// <summary>
        /// The program's folder under the user's application data, made if missing.
        /// </summary>
        public static string GetAPPDATAPath()
        {
            string name = Path.GetFileNameWithoutExtension(AppDomain.CurrentDomain.FriendlyName);
            string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), name);
            Directory.CreateDirectory(path);
            return path;
        }

        /// <summary>
        /// The folder the settings files are kept in, made if missing; it ends with a separator
        /// (callers append file names to it).
        /// </summary>
        public static string GetAppConfigSaveFolderPath()
        {
            string path = Path.Combine(GetAPPDATAPath(), "Config");
            Directory.CreateDirectory(path);
            return path + Path.DirectorySeparatorChar;
        }

        /// <summary>
        /// The folder downloaded firmware is kept in, made if missing.
        /// </summary>
        public static string GetFirmwarePath()
        {
            string path = Path.Combine(GetAPPDATAPath(), "Firmware");
            Directory.CreateDirectory(path);
            return path;
        }

        /// <summary>
        /// The folder the web view helper program is installed in.
        /// </summary>
        public static string GetWebViewFolderPath()
        {
            return Path.Combine(GetAPPDATAPath(), "WebView");
        }
    }
}
