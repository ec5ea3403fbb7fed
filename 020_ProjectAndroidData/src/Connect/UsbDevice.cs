/*
 * Base USB identity strings (VID, PID, brand), which AdbDevice inherits and extends.
 */
namespace Project.AndroidData.Connect
{
    public class UsbDevice
    {
        public string VID { get; set; }

        public string PID { get; set; }

        public string Brand { get; set; }
    }
}
