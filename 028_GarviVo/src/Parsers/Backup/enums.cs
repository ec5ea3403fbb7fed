using System.Linq;

namespace GarviVo.Parsers.Backup
{
    /// <summary>
    /// Values are 0 to 2; only LAST_HUNK marks the end of a split file.
    /// </summary>
    internal enum device_link_file_status_t : int
    {
        /** No special file status encountered. */
        DEVICE_LINK_FILE_STATUS_NONE = 0,
        /** This hunk was part of a file too large to transfer in a one single
         *  message, the file has been split up into multiple messages. */
        DEVICE_LINK_FILE_STATUS_HUNK = 1,
        /** This hunk is the last part of a file too large to be transfered in
         *  a single message, the file has been split up into multiple
         *  messages and this is the last one. */
        DEVICE_LINK_FILE_STATUS_LAST_HUNK = 2
    };

    /// <summary>
    /// Bit flags meant to be ORed together; the three values are bits 0 to 2, that is 1, 2 and 4.
    /// </summary>
    internal enum mobilebackup_flags_t : int
    {
        /** notify backupd after restore */
        MB_RESTORE_NOTIFY_SPRINGBOARD = (1 << 0),
        /** restore settings before restoring files from backup */
        MB_RESTORE_PRESERVE_SETTINGS = (1 << 1),
        /** preserve files in CameraRollDomain during restore leaving them untouched */
        MB_RESTORE_PRESERVE_CAMERA_ROLL = (1 << 2)
    };

    /// <summary>
    /// Bit flags ORed together. Bit 0 is unused, so values run from 2 to 2048. Example:
    /// FLAG_RESTORE_SETTINGS | FLAG_RESTORE_REMOVE_ITEMS = 16 + 32 = 48.
    /// </summary>
    internal enum mobilebackup2_flags_t : int
    {
        /** in lockdownd as com.apple.mobile.restore.system_files */
        FLAG_RESTORE_SYSTEM_FILES = (1 << 1),
        /** in lockdownd as "com.apple.internal.reboot_ramdisk" */
        FLAG_RESTORE_REBOOT = (1 << 2),
        /** in lockdownd as com.apple.mobilebackup2.restorecopybackup */
        FLAG_RESTORE_COPY_BACKUP = (1 << 3),
        /** restore settings (com.apple.mobilebackup Snapshot/) */
        FLAG_RESTORE_SETTINGS = (1 << 4),
        /** remove items which are not being restored (files and directories) */
        FLAG_RESTORE_REMOVE_ITEMS = (1 << 5),
        /** enable encryption */
        FLAG_ENCRYPTION_ENABLE = (1 << 6),
        /** disable encryption */
        FLAG_ENCRYPTION_DISABLE = (1 << 7),
        /** change encryption password */
        FLAG_ENCRYPTION_CHANGEPW = (1 << 8),
        /** force full backup */
        FLAG_FORCE_FULL_BACKUP = (1 << 9),
        /** in lockdownd as com.apple.mobilebackup2.cloudbackupenable */
        FLAG_CLOUD_ENABLE = (1 << 10),
        /** in lockdownd as com.apple.mobilebackup2.cloudbackupdisable */
        FLAG_CLOUD_DISABLE = (1 << 11)
    };
}
