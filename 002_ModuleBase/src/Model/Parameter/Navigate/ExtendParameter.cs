using Module.Base.Model.DataDisplayed;
using System.Collections.Generic;

namespace Module.Base.Model.Parameter.Navigate
{
    /// <summary>
    /// What one module hands to another when it opens it (e.g. extract after a repair opens the
    /// recover scan with the categories chosen before).
    /// </summary>
    public class ExtendParameter
    {
        /// <summary>
        /// True when the flow was opened from the extract module.
        /// </summary>
        public bool IsFromExtractModule { get; set; }

        /// <summary>
        /// The categories chosen in the module that opened the flow.
        /// </summary>
        public List<DataCategoryBase> SelectedCategorys { get; set; }
    }
}
