using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Tests.Shared
{
    /// <summary>
    /// LocalServers.exe (stubs/LocalServers) serving a folder the test lays, at the fixed ports the shipped settings
    /// (005_ProjectShell's App.config, read by Setting) name; the tests that start it run under the shared test lock.
    /// </summary>
    public sealed class ShippedServers : IDisposable
    {
        private readonly Process _process;

        public ShippedServers(string folder)
        {
            _process = Process.Start(new ProcessStartInfo(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "LocalServers.exe"), "\"" + folder + "\"")
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true
            });
            string line;
            while ((line = _process.StandardOutput.ReadLine()) != null && !line.StartsWith("Serving")) { }
        }

        public static string Setting(string key)
        {
            string config = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "..", "..", "005_ProjectShell", "App.config");
            return XDocument.Load(config).Descendants("add").Single(e => (string)e.Attribute("key") == key).Attribute("value").Value;
        }

        public void Dispose()
        {
            _process.StandardInput.WriteLine();
            _process.WaitForExit();
            _process.Dispose();
        }
    }
}
