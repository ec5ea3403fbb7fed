/*
 * Holds the inputs for a reinstall or upgrade run as a set of plain settable properties. These are
 * the connected device with its info and identity, the versions, region and model of the target
 * Samsung ROM, and the ROM file path.
 */
using Module.Base.Model.Parameter;
using Project.AndroidData.Connect;

namespace Module.Reinstall.Model
{
    public class ReinstallModuleParameter : ModuleParameterBase
    {
        public AdbDevice adbDevice { get; set; }
        public Core.Samsung.Model.DeviceInfo deviceInfo { get; set; }
        public string SerialNumber { get; set; }
        public string DeviceName { get; set; }
        public ReinstallSamRomModel SamRomModel { get; set; }
        public string romPath { get; set; }
        public Operation op { get; set; }
    }
    public class ReinstallSamRomModel
    {
        public string PDAVersion { get; set; }
        public string CSCVersion { get; set; }
        public string MODEMVersion { get; set; }
        public string Region { get; set; }
        public string Model { get; set; }
    }
    /// <summary>
    /// Picks between the two runs. An op that is never set holds Upgrade, because Upgrade is the
    /// enum's default value, 0.
    /// </summary>
    public enum Operation
    {
        Upgrade,
        Reinstall
    }
}
