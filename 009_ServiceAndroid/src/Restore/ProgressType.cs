namespace Service.Android.Restore
{
    /// <summary>
    /// Members appear in the order of the restore steps they name, from copying files to deleting
    /// old ones.
    /// </summary>
    public enum ProgressType
    {
        /// <summary>
        /// 拷贝文件到备份目录下
        /// </summary>
        CopyFileToTemp,
        /// <summary>
        /// 文件夹打包成系统备份文件
        /// </summary>
        PackToTar,
        /// <summary>
        /// 把TAR文件写到手机
        /// </summary>
        SendToPhone,
        /// <summary>
        /// 在手机上解压TAR文件
        /// </summary>
        UnTarPhone,
        /// <summary>
        /// 删除旧文件
        /// </summary>
        DeleteFile
    }
}
