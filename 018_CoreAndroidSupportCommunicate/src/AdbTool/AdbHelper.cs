using System;
using Utilities.ProcessOperation;

namespace Core.AndroidSupport.AdbTool
{
    /// <summary>
    /// Runs adb commands against one phone, through cmd.exe in the program's folder.
    /// </summary>
    public static class AdbHelper
    {
        /// <summary>
        /// Runs "adb -s serialNumber arguments" and returns what it printed.
        /// </summary>
        public static string ExecuteAdb(string serialNumber, string arguments)
        {
            string serial = "\"" + (serialNumber ?? "").Replace("\"", "").Replace("\r", "").Replace("\n", "") + "\"";
            return ProcessTool.RunCMD("adb -s " + serial + " " + arguments, AppDomain.CurrentDomain.BaseDirectory);
        }

        public static void stopApp(string serialNumber, string packageName)
        {
            ExecuteAdb(serialNumber, "shell am force-stop " + packageName);
        }

        /// <summary>
        /// Starts the app's activity; true when the phone started it.
        /// </summary>
        public static bool startApp(string serialNumber, string packageName, string activityName)
        {
            return ExecuteAdb(serialNumber, "shell am start -n " + packageName + "/" + activityName).Contains("Starting:");
        }

        /// <summary>
        /// True when the phone reports a SIM card that is ready (gsm.sim.state READY or LOADED).
        /// </summary>
        public static bool IsHasSimcard(string serialNumber)
        {
            string state = ExecuteAdb(serialNumber, "shell getprop gsm.sim.state").ToUpperInvariant();
            return state.Contains("READY") || state.Contains("LOADED");
        }
    }
}
