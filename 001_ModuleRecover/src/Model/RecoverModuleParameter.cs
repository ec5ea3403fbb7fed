using Module.Base.Model.Parameter;
using Module.Recover.Enums;
using Module.Recover.Model.Device;
using Module.Recover.Model.SDCard;
using Module.Recover.Model.WhatsApp;

namespace Module.Recover.Model
{
    /// <summary>
    /// The recover module's parameter, handed from page to page: the chosen job and what each job
    /// has gathered so far.
    /// </summary>
    public class RecoverModuleParameter : ModuleParameterBase
    {
        public FunctionType FuntionType { get; set; }

        /// <summary>
        /// Quick and deep recovery: the phone, the chosen categories and the chosen data.
        /// </summary>
        public DeviceRecoverParameter DeviceRecoverParameter { get; set; }

        public SDCardRecoverParameter SDCardParameter { get; set; }

        public WhatsAppRecoveryParameter whatsAppRecoveryParameter { get; set; }

        /// <summary>
        /// True when the chosen data goes back to the phone, false when it goes to the PC.
        /// </summary>
        public bool IsToDevice { get; set; }

        /// <summary>
        /// Set when the pages run inside the extract module's flow.
        /// </summary>
        public bool IsFromExtractModule { get; set; }

        /// <summary>
        /// The extract module's own parameter, when the pages run inside its flow.
        /// </summary>
        public ModuleParameterBase ExtractModuleParamwter { get; set; }

        /// <summary>
        /// The chosen categories, comma separated, for tracking.
        /// </summary>
        public string TrackingSelectedCategoryString { get; set; }
    }
}
