using System.Collections.Generic;

namespace Service.DllResSvrLibrary.Model
{
    /// <summary>
    /// A device use that could not be reported to the server and waits in the local record.
    /// </summary>
    public class CommitDeviceModel
    {
        public int id { get; set; }
        public string deviceNumber { get; set; }
        public string deviceName { get; set; }
        public string OrderID { get; set; }
        public string Email { get; set; }
        public List<int> registerID { get; set; }
    }
}
