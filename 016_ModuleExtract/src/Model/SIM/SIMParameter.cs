using System.Collections.Generic;
using Project.Enums.Data;

namespace Module.Extract.Model.SIM
{
    /// <summary>
    /// The SIM card function's state: the phone read and the contacts chosen for the computer.
    /// </summary>
    public class SIMParameter
    {
        public string DeviceNumber { get; set; }

        /// <summary>
        /// Set when returning to the data page, so it keeps its list and checks.
        /// </summary>
        public bool IsBack { get; set; }

        public Dictionary<DataCategory, List<object>> TransferData { get; set; } = new Dictionary<DataCategory, List<object>>();
    }
}
