using Core.Connection.Android.Model.Args;
using System;

namespace Core.Connection.Android.Interface
{
    /// <summary>
    /// 连接事件
    /// </summary>
	internal interface IEventConnection
    {
        /// <summary>
        /// 监听到错误
        /// </summary>
        event Func<ArgsMonitor, bool> EventMonitorError;

        /// <summary>
        /// USB移动设备变更
        /// </summary>
        event Action<ArgsRemovableDeviceChanged> EventRemovableDeviceChanged;

        /// <summary>
        /// 正在连接设备
        /// </summary>
        event Func<ArgsConnecting, bool> EventConnecting;

        /// <summary>
        /// 连接设备失败
        /// </summary>
        event Func<ArgsConnectFailed, bool> EventConnectFailed;

        /// <summary>
        /// 连接成功
        /// </summary>
        event Action<ArgsConnected> EventConnected;

        /// <summary>
        /// 收到App发过来的消息
        /// </summary>
        event Action<ArgsReceivedMessage> EventReceivedMessage;

        /// <summary>
        /// 连接断开
        /// </summary>
        event Action<ArgsDisconnected> EventDisconnected;
    }
}
