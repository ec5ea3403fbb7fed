using System;

namespace MConnection.Apple
{
    /// <summary>
    /// Stands in for the check that Apple's device support (MobileDevice, CoreFoundation,
    /// AirTrafficHost) is installed, and for where it lies. Here the stand-in MobileDevice calls
    /// (AppleMobileDeviceAPI) are part of the program, so the support is there and its folders are
    /// the program's folder.
    /// </summary>
    public class AppleComponent
    {
        private static readonly AppleComponent _instance = new AppleComponent();

        public static AppleComponent Instance
        {
            get { return _instance; }
        }

        public Component.ComponentBase Component { get; } = new Component.ComponentBase(AppDomain.CurrentDomain.BaseDirectory);

        /// <summary>
        /// Whether the device support can be used.
        /// </summary>
        public bool Check()
        {
            return true;
        }
    }
}

namespace MConnection.Apple.Component
{
    /// <summary>
    /// The folders and files of an installed Apple device support.
    /// </summary>
    public class ComponentBase
    {
        public ComponentBase(string folder)
        {
            CoreFoundationFolder = folder;
            AirTrafficHostPath = System.IO.Path.Combine(folder, "AirTrafficHost.dll");
            iTunesMobileDevicePath = System.IO.Path.Combine(folder, "iTunesMobileDevice.dll");
            ATHPath = folder;
            MobileDeviceLogPath = System.IO.Path.Combine(folder, "Logs");
        }

        public string CoreFoundationFolder { get; private set; }
        public string AirTrafficHostPath { get; private set; }
        public string iTunesMobileDevicePath { get; private set; }
        public string ATHPath { get; private set; }
        public string MobileDeviceLogPath { get; private set; }
    }
}
