/*
 * Defines the device and transfer kinds used in WhatsApp management, along with the parameter
 * object passed to that module. WhatsAppManagerParameter extends ModuleParameterBase with the
 * function to run, the source and target devices, a serial number, the chosen backup, and the data
 * to move grouped by category. IsToPc and IsPart can be set only inside this assembly.
 */
using Module.Base.Model;
using Module.Base.Model.Parameter;
using Project.Enums.Control;
using Project.Enums.Data;
using Service.Export.Model.SocailModel;
using System.Collections.Generic;

namespace Module.DeviceManager.Model
{
    public enum DeviceType
    {
        iOS,
        Android
    }

    public enum TransmissionType
    {
        Import,
        Export,
        Files,
        CategoryExport,
        DeviceToDevice,
        WhatsAppToDevice,
        WhatsAppAttachmentToDevice
    }

    public class WhatsAppManagerParameter : ModuleParameterBase
    {
        public EnumTransferType TransferType { get; set; }

        public WhatsAppFunctionType FunctionType { get; set; }

        public bool IsToPc { get; internal set; }

        public DeviceModel SourceDevice { get; set; }

        public DeviceModel TargetDevice { get; set; }

        public string SerialNumber { get; set; }

        public string CurrentBackupPath { get; set; }

        public BackupItem BackupItem { get; set; }

        public string SelectedItemName { get; set; }

        public SocialDetailModel socialDetailModel { get; set; }
        /// <summary>
        /// Keyed by category; each list holds untyped items, so readers must cast them to the type
        /// stored for that category.
        /// </summary>
        public Dictionary<DataCategory, List<object>> TransferData { get; set; }
        public bool IsPart { get; internal set; }

        public string TraceParameter { get; set; }
    }

    /// <summary>
    /// Social管理功能模块
    /// </summary>
    public enum WhatsAppFunctionType
    {
        /// <summary>
        /// Values are fixed at 0, 1 and 2, so casts from those integers map to these members.
        /// </summary>
        Backup = 0, // 备份
        Transfer = 1, // 导入或者导出
        Restore = 2, // 恢复
    }
}
