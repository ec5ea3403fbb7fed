using System;
using System.Collections.Generic;
using System.IO;

namespace IPhoneConnector
{
    /// <summary>
    /// Stands in for the iPhone itself: the one device that AppleMobileDeviceAPI serves. Its AFC
    /// file system ("/" of the media partition) is a local folder, its lockdown values a dictionary.
    /// A test sets Root (and Values) before it connects; a null Root means no device is attached.
    /// </summary>
    public static class EmulatedIPhone
    {
        /// <summary>
        /// Local folder that is "/" of the emulated device's media partition.
        /// </summary>
        public static string Root;

        /// <summary>
        /// Lockdown values (key -> value) the emulated device answers with, e.g. SerialNumber,
        /// ProductVersion, DeviceClass, UniqueDeviceID.
        /// </summary>
        public static Dictionary<string, object> Values = new Dictionary<string, object>();

        /// <summary>
        /// Services the emulated device offers; others are refused as the device would refuse a
        /// service it does not run.
        /// </summary>
        public static HashSet<string> Services = new HashSet<string> { "com.apple.afc" };

        public static bool IsAttached
        {
            get { return !string.IsNullOrEmpty(Root) && Directory.Exists(Root); }
        }

        /// <summary>
        /// The local path of a device path ('/' separated, relative to Root).
        /// </summary>
        public static string LocalPath(string devicePath)
        {
            string relative = (devicePath ?? "").Replace('\\', '/').Trim('/');
            if (relative.Length == 0)
            {
                return Root;
            }
            foreach (string part in relative.Split('/'))
            {
                if (part == "..")
                {
                    throw new ArgumentException("path leaves the device root: " + devicePath);
                }
            }
            return Path.Combine(Root, relative.Replace('/', Path.DirectorySeparatorChar));
        }
    }
}
