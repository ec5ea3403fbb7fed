using Core.Connection.Android.Utilities;

namespace Core.Trash.Clear
{
    /// <summary>
    /// Stops a running app on the phone ("am force-stop", its data kept).
    /// </summary>
    public class ClearProcess
    {
        private readonly string _serialNumber;

        public ClearProcess(string serialNumber)
        {
            _serialNumber = serialNumber;
        }

        /// <summary>
        /// True when the app no longer runs afterwards.
        /// </summary>
        public bool StartClear(string packageName)
        {
            ProcessTool.RunProcessWidthOutput("cmd.exe", "/c " + string.Format(ADBTool.CMD_KillApp_WithOutClear, _serialNumber, packageName));
            return !ScanProcess.GetProcesses(_serialNumber).Exists(p => p.PackageName == packageName);
        }
    }
}
