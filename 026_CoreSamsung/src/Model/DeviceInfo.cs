/*
 * Plain holder for a connected phone's identity: its name, model and region, the PDA, CSC and
 * modem firmware versions, and the UN, IMEI and SN values.
 */
namespace Core.Samsung.Model
{
    public class DeviceInfo
    {
        public string DeviceName { get; set; }
        public string Model { get; set; }
        public string Region { get; set; }

        public string PDAVersion { get; set; }
        public string CSCVersion { get; set; }
        public string MODEMVersion { get; set; }

        public string UN { get; set; }
        public string IMEI { get; set; }
        public string SN { get; set; }
    }
}
