namespace GarviVo.Parsers.Backup
{
    /// <summary>
    /// 使用iMobieExBkpCmd.exe备份和还原需要执行的操作
    /// </summary>
    public enum ExcuteEnum
    {
        /// <summary>
        /// 备份
        /// </summary>
        EXCUTE_BACKUP=1,
        /// <summary>
        /// 还原
        /// </summary>
        EXCUTE_RESTORE=2,
        /// <summary>
        /// 备份完成的总大小值
        /// </summary>
        EXCUTE_INFO =3,
        /// <summary>
        /// 已经备份了的所有的手机的UDID
        /// </summary>
        EXCUTE_LIST=4,
        /// <summary>
        /// 删除指定备份
        /// </summary>
        EXCUTE_UNBACK=5,
        /// <summary>
        /// 修改备份指定密码
        /// </summary>
        EXCUTE_CHANGEPW=6,
        /// <summary>
        /// 退出程序
        /// </summary>
        EXCUTE_LEAVE=7,
        /// <summary>
        /// 打开或关闭iCloud备份
        /// </summary>
        EXCUTE_CLOUD=8,
        Start = EXCUTE_BACKUP,

    }
}
