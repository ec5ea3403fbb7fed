using System.Collections.Generic;

namespace GarviVo.Applications
{
    /// <summary>
    /// One application installed on the device (or in an exported app archive), as the
    /// installation proxy lists it.
    /// </summary>
    public class ApplicationEntry
    {
        /// <summary>
        /// The bundle identifier, e.g. net.whatsapp.WhatsApp.
        /// </summary>
        public string AppKey { get; set; } = "";
        public string AppName { get; set; } = "";
        public string Version { get; set; } = "";
        public string MinimumOSVersion { get; set; } = "";
        public List<object> UIDeviceFamily { get; set; }
        public long AppSize { get; set; }
        public long DocumentSize { get; set; }

        /// <summary>
        /// Whether the app shares its documents folder (UIFileSharingEnabled).
        /// </summary>
        public bool AppShareOpen { get; set; }
    }
}
