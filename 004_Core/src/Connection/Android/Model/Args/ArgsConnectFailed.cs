namespace Core.Connection.Android.Model.Args
{
    /// <summary>
    /// 连接失败事件
    /// </summary>
    public class ArgsConnectFailed : ArgsBase<ConnectFailedType>
	{
		
	}

	/// <summary>
	/// 连接失败的类型
	/// </summary>
	public enum ConnectFailedType
	{
		/// <summary>
		/// 开启调试模式
		/// </summary>
		OpenUSBDebug,

		/// <summary>
		/// 打开传输模式
		/// </summary>
		OpenMTP,

		/// <summary>
		/// 安装Apk失败
		/// </summary>
		InstallApkFailed,

		/// <summary>
		/// 启动App失败
		/// </summary>
		StartupAppFailed,

		/// <summary>
		/// 获取设备信息失败
		/// </summary>
		GetDeviceInfoFailed,

		/// <summary>
        /// 设备不支持
		/// </summary>
		DeviceNotSupport,

		/// <summary>
		/// 设备未授权
		/// </summary>
		Untrusted,

		/// <summary>
		/// 设备离线无法连接
		/// </summary>
		OffLine,

		/// <summary>
		/// 卸载App失败
		/// </summary>
		UninstallAppFailed,

		/// <summary>
		/// 安装包不存在
		/// </summary>
		ApkNotExists,

		/// <summary>
		/// 卸载ADB驱动失败
		/// </summary>
		UnstallADBDriverFailed,
        
        /// <summary>
        /// 连接发生异常
        /// </summary>
        Exception,
        /// <summary>
        /// 连接设备发生异常
        /// </summary>
        ExceptionConnectDevice
    }
}
