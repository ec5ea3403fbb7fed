/*
 * Adb operations: starting or killing the server, listing devices, checking root, signalling
 * completion, waiting for adb and rebooting.
 */
namespace Service.Android.Root
{
    public enum OpEnmu
    {

        /*打开adb服务
        */
        START_ADB,
        /*关闭adb服务
        */
        KILL_ADB,
        /*获取已连接设备的列表
        */
        DEVICE_LIST,
        /*根据设备ID,检查其是否已root
        */
        DEVICE_ISROOTED,
        /*某adb操作已完成,通知主界面做下一个动作
        */
        ADB_TASK_FINISHED,
        /*等待adb服务启动
        */
        WAIT_FOR_ADB,
        /*重启手机
        */
        DEVICE_REBOOT
    }
}
