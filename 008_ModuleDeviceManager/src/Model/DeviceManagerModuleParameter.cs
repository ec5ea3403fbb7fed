/*
 * Bundles the state handed to the device manager module: transfer type and direction flags, device
 * number, name and version, the selected category or categories with their selected items, import
 * file paths, an album path and a parent path on the device.
 */
using System.Collections.Generic;
using Module.Base.Model;
using Module.Base.Model.DataDisplayed;
using Module.Base.Model.Parameter;
using Project.Enums.Data;

namespace Module.DeviceManager.Model
{
    internal class DeviceManagerModuleParameter : ModuleParameterBase
    {
        public Utilities.AppTool.TransmissionType TransmissionType { get; set; }

        public ToolButtonType toolButtonType { get; set; }

        /// <summary>
        /// Like the other internal setters here, only code in this assembly can change this flag.
        /// </summary>
        public bool IsNeedReadFilesData { get; internal set; }

        public string TargetNumber { get; internal set; }

        public string DeviceNumber { get; internal set; }

        public string DeviceName { get; internal set; }

        public string DeviceVersion { get; internal set; }

        public bool IsToPc { get; internal set; }

        public bool IsPCToDevice { get; internal set; }

        public DataCategory SelectedDataCategory { get; set; }

        public DataCategoryBase SelectedCategory { get; set; }

        public string SelectedAlbumPath { get; set; }

        public List<DataCategoryBase> SelectedCategorys { get; set; }

        public Dictionary<DataCategory, List<object>> SelectedData { get; set; }

        public List<string> SelectedImportFiles { get; set; }

        public string ParentPathInDevice { get; set; }

        /// <summary>
        /// Defaults to true, so data is read unless code in this assembly turns it off.
        /// </summary>
        public bool IsNeedReadData { get; internal set; } = true;

        public DeviceManagerModuleParameter()
        {
            // All three collections are created here, so a new instance has empty lists and an
            // empty map rather than nulls.
            SelectedCategorys = new List<DataCategoryBase>();
            SelectedData = new Dictionary<DataCategory, List<object>>();
            SelectedImportFiles = new List<string>();
        }
    }
}
