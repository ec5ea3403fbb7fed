namespace Core.Connection.Android.Model.Args
{
    /// <summary>
    /// 断开连接事件
    /// </summary>
    public class ArgsDisconnected : ArgsBase<DisconnectByType>
	{
		
	}

	/// <summary>
	/// 断开连接类型
	/// </summary>
	public enum DisconnectByType
	{
		/// <summary>
        /// 未知
		/// </summary>
		NoeSet,

		/// <summary>
		/// 拔USB数据线断开
		/// </summary>
		RemoveUSBCable,

		/// <summary>
		/// 收到断开信息
		/// </summary>
		ReceivedDisconnectMessage,

		/// <summary>
		/// 连接失败引起的断开
		/// </summary>
		ConnectFailed
	}
}
