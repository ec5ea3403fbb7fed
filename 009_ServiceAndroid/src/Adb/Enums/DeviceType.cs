/*
 * Reboot targets; reboot passes the lowercased member name to adb.
 */
namespace Service.Android.Adb.Enums
{
    public enum DeviceType
    {
        //重启到Android系统
        SYSTEM,

        //重启到Recovery模式
        RECOVERY,

        //重启到Bootloader模式
        BOOTLOADER,

        //重启到Download模式
        DOWNLOAD
    }
}
