namespace Module.DeviceManager.Tool
{
    /// <summary>
    /// Outcome of moving WhatsApp data from a source device to an Android target; only
    /// TransferSuccess is a success, Canceled is a user stop, and the rest name the failing stage
    /// or missing precondition.
    /// </summary>
    public enum DeviceToAndroidResultType
    {
        /// <summary>
        /// 源设备不存在
        /// </summary>
        SourceDeviceNotExists,

        /// <summary>
        /// 备份源设备失败
        /// </summary>
        BackupSourceFailed,

        /// <summary>
        /// 源设备无WhatsApp数据
        /// </summary>
        SourceWhatsAppNoData,

        /// <summary>
        /// 备份目标设备失败
        /// </summary>
        BackupTargetAndroidFailed,

        /// <summary>
        /// 目标设备不存在
        /// </summary>
        TargetDeviceNotExists,

        /// <summary>
        /// 目标设备没WhatsApp数据
        /// </summary>
        TargetWhatsAppNotData,

        /// <summary>
        /// 传输失败
        /// </summary>
        TransferFailed,

        /// <summary>
        /// 传输成功
        /// </summary>
        TransferSuccess,

        /// <summary>
        /// 已取消
        /// </summary>
        Canceled,

        /// <summary>
        /// 目标设备没有安装WhatsApp
        /// </summary>
        TargetWhatsAppNotInstall,
    }

    /// <summary>
    /// The step names describe the transfer stages: back up source, back up target, load source
    /// data, write it to the database, then restore that database to the target.
    /// </summary>
    public enum DeviceToAndroidStepType
    {
        /// <summary>
        /// 备份源设备WhatsApp
        /// </summary>
        BackupSourceWhatsApp,

        /// <summary>
        /// 备份目标设备WhatsApp
        /// </summary>
        BackupTargetWhatsApp,

        /// <summary>
        /// 加载数据
        /// </summary>
        LoadSourceWhatsAppData,

        /// <summary>
        /// 插入数据到数据库
        /// </summary>
        InsertDataBase,

        /// <summary>
        /// 数据库恢复到目标设备
        /// </summary>
        RestoreDataBase,
    }

    /// <summary>
    /// 源设备类型
    /// </summary>
    public enum EnumWhatsAppSourceType
    {
        /// <summary>
        /// 安卓设备
        /// </summary>
        AndroidDevice,

        /// <summary>
        /// 安卓完整备份
        /// </summary>
        AndroidFullBackup,

        /// <summary>
        /// 安卓选择性备份
        /// </summary>
        AndroidSelectData,

        /// <summary>
        /// 苹果设备
        /// </summary>
        AppleDevice,
    }
}
