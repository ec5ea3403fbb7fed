namespace Core.Google.Data.Model.device
{
    /// <summary>
    /// A device the Google account holds an Android backup of.
    /// </summary>
    public class DeviceModel
    {
        public string DeviceID { get; set; }

        public string DeviceName { get; set; }

        public string BackupTime { get; set; }
    }
}
