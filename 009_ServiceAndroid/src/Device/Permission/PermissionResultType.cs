namespace Service.Android.Device.Permission
{
    /// <summary>
    ///     权限检查结果
    /// </summary>
    public enum PermissionResultType
    {
        /// <summary>
        ///     不在同一设备网段
        /// </summary>
        NPNotInSameLan,

        /// <summary>
        ///     请求普通权限
        /// </summary>
        NPRequestNormal,

        /// <summary>
        ///     替换系统应用完成
        /// </summary>
        MPReplaceSystemApp,

        /// <summary>
        ///     重置系统应用完成
        /// </summary>
        MPResetSystemApp,

        /// <summary>
        ///     请求root权限
        /// </summary>
        RPRequest,

        /// <summary>
        ///     拒绝Root
        /// </summary>
        RPRefused,
        /// <summary>
        ///     请用户关闭安全文件夹（隐藏空间）
        /// </summary>
        MySecureSpacePermission,
        /// <summary>
        ///     请用户允许安装应用
        /// </summary>
        InstallPermission,
        /// <summary>
        ///     检查失败（如设备已断开）
        /// </summary>
        Error
    }
}
