/*
 * Device connection lifecycle states; NotSet is the zero default, and AdbDevice.OnDisconnect sets
 * Disconnected.
 */
namespace Project.AndroidData.Connect
{
    public enum DeviceStatus
    {
        NotSet,
        Waitting,
        Connecting,
        Connected,
        Disconnected,
        UnHandle,
        GetInfoFailed,
        Cancel,
        Removed,
        ConnectFailed,
        NotSupport
    }
}
