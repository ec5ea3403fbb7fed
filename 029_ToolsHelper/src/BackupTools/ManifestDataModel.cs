using Core.MobileBackup.Model;

namespace ToolsHelper.BackupTools
{
    /// <summary>
    /// One entry of a backup's file index (a Manifest record) and the stored file that holds it.
    /// ManifestManager.GetBackUpFileInfo fills it.
    /// </summary>
    public class ManifestDataModel
    {
        public ManifestDataModel(MBFileRecord record)
        {
            this.MbFileRecord = record;
        }

        public MBFileRecord MbFileRecord { get; set; }

        public string Filekey { get; set; } = "";

        public string FileName { get; set; } = "";

        /// <summary>
        /// The path on the phone, relative to the domain (e.g. "Media/DCIM/100APPLE/IMG_0001.JPG").
        /// </summary>
        public string FilePath { get; set; } = "";

        /// <summary>
        /// The stored file in the backup folder; set only when it exists.
        /// </summary>
        public string FileBackUpPath { get; set; } = "";

        public bool IsFileExist { get; set; }

        public long FileSize { get; set; }

        public string EditTime { get; set; } = "";
    }
}
