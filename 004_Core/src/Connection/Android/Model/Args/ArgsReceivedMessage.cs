namespace Core.Connection.Android.Model.Args
{
    /// <summary>
    /// 收到Android发过来的事件
    /// </summary>
    public class ArgsReceivedMessage : ArgsBase<MessageType>
    {
    }

    /// <summary>
    /// 收到消息的类型
    /// </summary>
    public enum MessageType
    {
        /// <summary>
        /// APP跑到前台
        /// </summary>
        AppToFroground,

        /// <summary>
        /// APP跑到后台
        /// </summary>
	    AppToBackground,

        /// <summary>
        /// 屏幕亮了
        /// </summary>
        ScreenLighten,

        /// <summary>
        /// 屏幕熄了
        /// </summary>
        ScreenShut,

        /// <summary>
        /// App 握手信息
        /// </summary>
        HandShake
    }
}
