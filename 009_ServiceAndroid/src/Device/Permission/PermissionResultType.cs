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
        RPRefused
    }
}
