namespace Core.AndroidSupport.Communicate.Wifi.entity
{
    /// <summary>
    /// A Wi-Fi network sent to the phone. Property names match the phone's JSON fields.
    /// </summary>
    public class WifiInfo
    {
        public string name { get; set; }

        public string password { get; set; }
    }
}
