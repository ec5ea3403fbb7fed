namespace Service.Android.Device.Permission
{
    /// <summary>
    ///     系统权限类型
    /// </summary>
    public enum CheckPermissionType
    {
        /// <summary>
        ///     普通权限 正常备份应用，不能恢复或见到应用与数据
        /// </summary>
        Normal = 0,

        /// <summary>
        ///     Root 权限，可以Root应用，备份文件，恢复文件
        /// </summary>
        Root = 1,

        /// <summary>
        ///     普通权限同意后再Root
        /// </summary>
        NormalRoot,

        /// <summary>
        ///     替换系统应用权限
        /// </summary>
        ReplaceSystemApp,

        /// <summary>
        ///     恢复系统应用权限
        /// </summary>
        ResetSystemApp,

        /// <summary>
        ///     同意普通权限后，替换系统应用
        /// </summary>
        NormalReplaceSystemApp,

        /// <summary>
        ///     同意普通权限后，恢复系统应用
        /// </summary>
        NormalResetSystemApp,
        /// <summary>
        ///     手机的安全文件夹（隐藏空间）
        /// </summary>
        MySecureSpace,
        /// <summary>
        ///     USB调试已开启且连接完成
        /// </summary>
        USBDebugging,
        /// <summary>
        ///     充电时保持唤醒
        /// </summary>
        StayAwake,
        /// <summary>
        ///     允许通过USB安装应用
        /// </summary>
        Install,
        /// <summary>
        ///     允许安装未知来源应用
        /// </summary>
        UnknowSource,
    }
}
