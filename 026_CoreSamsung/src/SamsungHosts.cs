using System.Configuration;

namespace Core.Samsung
{
    /// <summary>
    /// Where the firmware servers are reached. Each address can be set in the program's
    /// configuration (appSettings, key "Samsung.&lt;Name&gt;") or here in code.
    /// </summary>
    public static class SamsungHosts
    {
        /// <summary>
        /// The firmware site: one page a firmware build, at &lt;FirmwareSiteUrl&gt;/&lt;model&gt;/&lt;region&gt;/&lt;PDA&gt;,
        /// that links its package.
        /// </summary>
        public static string FirmwareSiteUrl { get; set; } = Setting("FirmwareSiteUrl", "https://samfw.com/firmware");

        /// <summary>
        /// The firmware list: one JSON file a model, at &lt;RomListUrl&gt;/&lt;model&gt;.json, an array of
        /// the builds the site holds for it (PhoneName, Model, Region, PDA, CSC, ModemCP, OSVersion,
        /// BuildTime, ChangeList).
        /// </summary>
        public static string RomListUrl { get; set; } = Setting("RomListUrl", "https://samfw.com/api/roms");

        private static string Setting(string name, string defaultAddress)
        {
            string value = ConfigurationManager.AppSettings["Samsung." + name];
            return string.IsNullOrEmpty(value) ? defaultAddress : value;
        }
    }
}
