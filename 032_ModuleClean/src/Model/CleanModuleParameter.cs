using Module.Base.Model.DataDisplayed;
using Module.Base.Model.Parameter;
using System.Collections.Generic;

namespace Module.Clean.Model
{
    /// <summary>
    /// What the clean pages hand on: the phone being cleaned, the categories picked on the item
    /// list and the outcome of the clean.
    /// </summary>
    public class CleanModuleParameter : ModuleParameterBase
    {
        public string SerialNumber { get; set; }

        public string DeviceName { get; set; }

        /// <summary>
        /// The categories with checked items (junk files, running apps, installer packages).
        /// </summary>
        public List<DataCategoryBase> SelectCleanData { get; set; } = new List<DataCategoryBase>();

        /// <summary>
        /// The kinds picked, as the tracking labels show them.
        /// </summary>
        public string CleanType { get; set; }

        /// <summary>
        /// Items checked for the clean.
        /// </summary>
        public int TotalCount { get; set; }

        /// <summary>
        /// Bytes freed by the items removed.
        /// </summary>
        public long SuccessSize { get; set; }
    }
}
