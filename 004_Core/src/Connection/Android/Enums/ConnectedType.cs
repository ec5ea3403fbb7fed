namespace Core.Connection.Android.Enums
{
    /// <summary>
    /// 连接的类型
    /// <remarks>USB / 二维码 / 雷达</remarks>
    /// </summary>
    public enum ConnectedType
    {
        /// <summary>
        /// USB
        /// </summary>
        USB,

        /// <summary>
        /// 二维码
        /// </summary>
        QRCode,

        /// <summary>
        /// 雷达
        /// </summary>
        Radar
    }
}
