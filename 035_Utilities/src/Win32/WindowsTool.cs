using System;
using System.Diagnostics;
using System.IO;
using System.Management;

namespace Utilities.Win32
{
    /// <summary>
    /// Windows helpers: the Explorer window and facts about this computer.
    /// </summary>
    public static class WindowsTool
    {
        /// <summary>
        /// Opens the folder in Explorer with the file fileName in it selected ("" or null: just
        /// the folder); false when the folder is missing or Explorer can't start.
        /// </summary>
        public static bool OpenInFolder(string folderPath, string fileName = "")
        {
            if (string.IsNullOrEmpty(folderPath) || !Directory.Exists(folderPath))
            {
                return false;
            }
            try
            {
                string target = string.IsNullOrEmpty(fileName) ? "\"" + folderPath + "\"" : "/select,\"" + Path.Combine(folderPath, fileName) + "\"";
                Process.Start("explorer.exe", target);
                return true;
            }
            catch (Exception ex)
            {
                Trace.TraceWarning("open folder {0} failed: {1}", folderPath, ex.Message);
                return false;
            }
        }

        /// <summary>
        /// A property of the operating system (WMI Win32_OperatingSystem, e.g. "Version"); ""
        /// when it can't be read.
        /// </summary>
        public static string GetOSInfo(string propertyName)
        {
            return ReadFirst("SELECT " + propertyName + " FROM Win32_OperatingSystem", propertyName);
        }

        /// <summary>
        /// The processor id of this computer (WMI Win32_Processor.ProcessorId); "" when it can't
        /// be read. isWithMachineName puts the computer name in front.
        /// </summary>
        public static string GetComputerCpuID(bool isWithMachineName)
        {
            string id = ReadFirst("SELECT ProcessorId FROM Win32_Processor", "ProcessorId");
            return isWithMachineName ? Environment.MachineName + id : id;
        }

        private static string ReadFirst(string query, string propertyName)
        {
            try
            {
                using (var searcher = new ManagementObjectSearcher(query))
                {
                    foreach (ManagementBaseObject item in searcher.Get())
                    {
                        return Convert.ToString(item[propertyName]) ?? "";
                    }
                }
            }
            catch (Exception ex)
            {
                Trace.TraceWarning("read {0} failed: {1}", propertyName, ex.Message);
            }
            return "";
        }
    }
}
