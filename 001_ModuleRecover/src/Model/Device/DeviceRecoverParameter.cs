using Module.Base.Model.DataDisplayed;
using Project.Enums.Data;
using System.Collections.Generic;

namespace Module.Recover.Model.Device
{
    /// <summary>
    /// Quick and deep recovery from the phone: which phone, what to read, and what was chosen.
    /// </summary>
    public class DeviceRecoverParameter
    {
        /// <summary>
        /// The phone's serial number.
        /// </summary>
        public string DeviceNumber { get; set; }

        public bool IsDeepRecover { get; set; }

        /// <summary>
        /// True until the data page has read the phone once for this parameter.
        /// </summary>
        public bool IsNeedReadData { get; set; }

        public bool IsRooted { get; set; }

        public bool IsRootedFailed { get; set; }

        /// <summary>
        /// How the deep scan got its rights ("Rooted", ...), for tracking.
        /// </summary>
        public string TrackingFrom { get; set; }

        public List<DataCategoryBase> SelectedCategorys { get; set; } = new List<DataCategoryBase>();

        /// <summary>
        /// The items chosen on the data page, by category; what the transfer sends.
        /// </summary>
        public Dictionary<DataCategory, List<object>> SelectedData { get; set; } = new Dictionary<DataCategory, List<object>>();
    }
}
