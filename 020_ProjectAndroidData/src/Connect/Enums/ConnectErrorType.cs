/*
 * Reasons a connection attempt failed; ConnectErrorModel pairs one with a device brand.
 */
namespace Project.AndroidData.Connect.Enums
{
    public enum ConnectErrorType
    {
        OpenUSBDebug,
        InstallAPKFailed,
        InstallAPKAfterRefuse,
        StartupAppFailed,
        USBUnauthorized,
        Offline,
        OpenMTP
    }
}
