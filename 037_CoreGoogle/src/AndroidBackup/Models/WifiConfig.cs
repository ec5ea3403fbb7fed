namespace Core.Google.AndroidBackup.Models
{
    /// <summary>
    /// A saved Wi-Fi network of an Android backup.
    /// </summary>
    public class WifiConfig
    {
        public string SSID { get; set; }

        public string PreSharedKey { get; set; }
    }
}
