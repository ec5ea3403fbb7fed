/*
 * Holds the state that the repair pages share through one parameter object: the device
 * connections, the ROM models and the downloaded ROM path.
 */
using Project.AndroidData.Connect;
using Module.Base.Model.Parameter;
using Module.Base.ViewModel.CommonControl;
using Project.Enums.Control;
using Core.Tracing.Enum;
using Service.Android.Rom.Model;

namespace Module.Repair.Model
{
    public class RepairModuleParameter : ModuleParameterBase
    {
        public string WebPhoneModel { get; set; }
        public SamRomModel WebSamRomModel { get; set; }
        public SamRomModel SamRomModel { get; set; }
        public string romPath { get; set; }

        public AdbDevice adbDevice { get; set; }
        public UsbDevice usbDevice { get; set; }
        /// <summary>
        /// The download-complete page toggles this after a failed download. When it is true and a
        /// CSC version exists, the next download asks for the PDA version alone.
        /// </summary>
        public bool IsRetry { get; set; } = false;
    }
}
