using System;
using System.Collections.Generic;
using System.IO;
using IPhoneConnector;

namespace IPhone.Tests
{
    /// <summary>
    /// A folder for each test; Attach makes it the emulated iPhone's media root.
    /// </summary>
    public class TempFolder : IDisposable
    {
        public string Path { get; } = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "iphone-tests-" + Guid.NewGuid().ToString("N"));

        public TempFolder()
        {
            Directory.CreateDirectory(Path);
        }

        public string File(string relative, string text)
        {
            string full = System.IO.Path.Combine(Path, relative.Replace('/', System.IO.Path.DirectorySeparatorChar));
            Directory.CreateDirectory(System.IO.Path.GetDirectoryName(full));
            System.IO.File.WriteAllText(full, text);
            return full;
        }

        public IPhoneConnector.IPhone Attach(string productVersion)
        {
            EmulatedIPhone.Root = Path;
            EmulatedIPhone.Values = new Dictionary<string, object>
            {
                { "SerialNumber", "TESTSERIAL01" },
                { "ProductVersion", productVersion },
                { "DeviceClass", "iPhone" }
            };
            return new IPhoneConnector.IPhone(AppleMobileDeviceAPI.AMDeviceCopyAttachedDevice());
        }

        public void Dispose()
        {
            if (EmulatedIPhone.Root == Path) EmulatedIPhone.Root = null;
            try { Directory.Delete(Path, true); } catch (IOException) { }
        }
    }
}
