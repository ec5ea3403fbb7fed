namespace Core.AndroidSupport.Model
{
    /// <summary>
    /// The helper app's /deviceinfo answer, read to see that the app answers.
    /// </summary>
    public class AdHttpRequestDeviceInfoTrack
    {
        public string deviceName { get; set; }

        public string deviceBrand { get; set; }

        public string deviceModel { get; set; }

        public string androidVersion { get; set; }
    }
}
