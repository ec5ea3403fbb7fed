/*
 * Plain data holder that pairs a device number and device name with a feature code.
 */
namespace Service.DllResSvrLibrary
{
    public class CommitInfo
    {
        public string DeviceNumber { get; set; }
        public string DeviceName { get; set; }
        public string featureCode { get; set; }

    }
}
