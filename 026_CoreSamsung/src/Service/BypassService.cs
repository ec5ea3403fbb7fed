using System;
using System.Diagnostics;
using System.Management;

namespace Core.Samsung.Service
{
    /// <summary>
    /// Removes the libusb driver that a flash bypass leaves bound to the phone, so Windows binds
    /// the phone's own driver again.
    /// </summary>
    public class BypassService
    {
        public void UninstallDriver()
        {
            using (var searcher = new ManagementObjectSearcher("SELECT * FROM Win32_PnPEntity WHERE PNPClass='libusb devices'"))
            {
                foreach (var device in searcher.Get())
                {
                    string deviceId = device["PNPDeviceID"]?.ToString();
                    if (string.IsNullOrEmpty(deviceId))
                    {
                        continue;
                    }
                    using (var process = Process.Start(new ProcessStartInfo("pnputil.exe", "/remove-device \"" + deviceId + "\"") { UseShellExecute = false, CreateNoWindow = true }))
                    {
                        process.WaitForExit();
                        Trace.TraceInformation("remove libusb driver of <" + deviceId + ">: " + process.ExitCode);
                    }
                }
            }
        }
    }
}
