namespace Service.Android.Device.Permission
{
    /// <summary>
    ///     通知消息类型
    /// </summary>
    public enum MessagePermissionType
    {
        /// <summary>
        ///     未知信息
        /// </summary>
        Unknown,

        /// <summary>
        /// 替换系统应用前提示，系统应用
        /// </summary>
        SystemApp,

        /// <summary>
        /// 替换系统应用前时时，不是系统应用
        /// </summary>
        NotSystemApp,
        /// <summary>
        /// 错误
        /// </summary>
        Error
    }
}
