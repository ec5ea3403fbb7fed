using System;
using System.Diagnostics;
using System.IO;
using System.Management;

namespace Core.Samsung.Service
{
    /// <summary>
    /// Checks for and installs the Samsung USB driver that a phone in download (flash) mode needs.
    /// </summary>
    public class SamsungDriverService
    {
        private const string driverInstallerName = "SAMSUNG_USB_Driver.exe";

        /// <summary>
        /// True when Windows lists a signed driver from Samsung; a failed query counts as not installed.
        /// </summary>
        public bool CheckInstallDriver()
        {
            try
            {
                using (var searcher = new ManagementObjectSearcher("SELECT * FROM Win32_PnPSignedDriver WHERE DriverProviderName LIKE '%SAMSUNG%'"))
                {
                    return searcher.Get().Count > 0;
                }
            }
            catch (Exception ex)
            {
                Trace.TraceWarning("check samsung driver failed: " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Runs the driver installer shipped beside the program and waits for it; true on exit code 0.
        /// </summary>
        public bool InstallDriver()
        {
            string installer = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, driverInstallerName);
            if (!File.Exists(installer))
            {
                Trace.TraceWarning("samsung driver installer <" + installer + "> is not exists");
                return false;
            }
            try
            {
                using (var process = Process.Start(new ProcessStartInfo(installer) { UseShellExecute = true, Verb = "runas" }))
                {
                    process.WaitForExit();
                    return process.ExitCode == 0;
                }
            }
            catch (Exception ex)
            {
                Trace.TraceWarning("install samsung driver failed: " + ex.Message);
                return false;
            }
        }
    }
}
