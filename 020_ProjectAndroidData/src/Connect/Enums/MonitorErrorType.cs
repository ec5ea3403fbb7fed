/*
 * Failure kinds for APK checks and USB connection registration during monitoring.
 */
namespace Project.AndroidData.Connect.Enums
{
    public enum MonitorErrorType
    {
        Apk_NotAvailable,
        Apk_NotExists,
        Apk_NotMatch,
        Apk_GetInfoFailed,
        USB_RegistConnectionFailed
    }
}
