/*
 * Carries the options for one Android transfer: the transfer type, source and target serial
 * numbers, the category tree, the selected items for each category, and two strings for tracing.
 */
using System.Collections.Generic;
using Module.Base.Model.DataDisplayed;
using Module.Base.Model.Parameter;
using Project.Enums.Control;
using Project.Enums.Data;

namespace Module.DeviceManager.Model
{
    public class AndroidMoverParameter : ModuleParameterBase
    {
        public EnumTransferType TransferType { get; set; }

        public DataCategoryBase CategoryRoot { get; set; }

        public Dictionary<DataCategory, List<object>> SelectedData { get; set; }

        public string SourceSerialNumber { get; set; }

        public string TargetSerialNumber { get; set; }

        public string TracingTransferType { get; set; }

        public string TracingSelectCategorys { get; set; }

        public AndroidMoverParameter()
        {
            // The selection map starts empty, so callers can add categories to it without a null
            // check.
            SelectedData = new Dictionary<DataCategory, List<object>>();
        }
    }
}
