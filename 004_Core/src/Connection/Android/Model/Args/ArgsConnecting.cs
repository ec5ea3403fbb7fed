namespace Core.Connection.Android.Model.Args
{
    /// <summary>
    /// 正在连接设备的事件参数
    /// </summary>
    public class ArgsConnecting : ArgsBase<ConnectingType>
    {
    }

    /// <summary>
    /// 正在连接设备的事件类型
    /// </summary>
    public enum ConnectingType
    {
        /// <summary>
        /// 到达
        /// </summary>
        Arrived,

        /// <summary>
        /// 开始连接
        /// </summary>
        BeginConnecting,

        /// <summary>
        /// 检查APP
        /// </summary>
	    CheckApp,

        /// <summary>
        /// 检查APP版本
        /// </summary>
	    CheckAppVersion,

        /// <summary>
        /// 卸载旧版本APP
        /// </summary>
        UninstallOldApp,

        /// <summary>
        /// 安装新App
        /// </summary>
        InstallApp,

        /// <summary>
        /// 启动App
        /// </summary>
        StartupApp,

        /// <summary>
        /// 获取连接设备信息
        /// </summary>
        GetDeviceInfo,

        /// <summary>
        /// 检查ADB驱动
        /// </summary>
        CheckAdbDriver,

        /// <summary>
        /// 安装ADB驱动
        /// </summary>
        InstallADBDriver,

        /// <summary>
        /// 安装ADB驱动成功
        /// </summary>
        InstallADBDriverSuccess
    }
}
