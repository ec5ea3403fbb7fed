namespace Core.AndroidConnect.New.Enums
{
    /// <summary>
    /// Handshake codes are in the 800s, app and screen events in the 900s; values are not
    /// contiguous, so they cannot be used as indexes.
    /// </summary>
    public enum AdWifiConnStatusCode
    {
        /// <summary>
        /// wifi 握手
        /// </summary>
        WIFIHandshake = 800,
        /// <summary>
        /// USB 握手
        /// </summary>
        ADBHandshake = 801,
        /// <summary>
        /// 重连 wifi 握手
        /// </summary>
        ReWIFIHandshake = 802,
        /// <summary>
        /// 重连 ADB
        /// </summary>
        ReADBHandshake = 803,
        /// <summary>
        /// 保活
        /// </summary>
        KeepAlive = 1,
        /// <summary>
        /// 端开连接
        /// </summary>
        Disconnect = 300,
        /// <summary>
        /// 连接错误
        /// </summary>
        ConnError = -1,
        WIFIConnecting = 222,
        AppFG = 900,
        AppBG = 901,
        ScreenLighten = 902,
        ScreenShut = 903,
        Unknown = 904,
    }
}
