using System;
using System.IO;

namespace ToolsHelper.BackupTools
{
    /// <summary>
    /// Finds the stored files of a backup's index entries: a file is kept under its key (the SHA-1
    /// of "domain-path"), directly in the backup folder or, from iOS 10 on, in a subfolder named by
    /// the key's first two characters.
    /// </summary>
    public class ManifestManager
    {
        private static readonly ManifestManager _instence = new ManifestManager();

        public static ManifestManager CreateInstence()
        {
            return _instence;
        }

        /// <summary>
        /// The backup folder last looked into.
        /// </summary>
        public string BackUpFolder { get; set; } = "";

        /// <param name="BackUpFolder">the backup folder</param>
        /// <param name="key">the entry's file key</param>
        /// <param name="path">the entry's path on the phone</param>
        /// <param name="ManifestDataItem">filled with the key, path, name and the stored file</param>
        public void GetBackUpFileInfo(string BackUpFolder, string key, string path, ManifestDataModel ManifestDataItem)
        {
            this.BackUpFolder = BackUpFolder;
            ManifestDataItem.Filekey = key ?? "";
            ManifestDataItem.FilePath = path ?? "";
            ManifestDataItem.FileName = Path.GetFileName(ManifestDataItem.FilePath);
            ManifestDataItem.IsFileExist = false;
            if (string.IsNullOrEmpty(BackUpFolder) || string.IsNullOrEmpty(key))
            {
                return;
            }
            string file = Path.Combine(BackUpFolder, key);
            if (!File.Exists(file) && key.Length > 2)
            {
                file = Path.Combine(BackUpFolder, key.Substring(0, 2), key);
            }
            if (!File.Exists(file))
            {
                return;
            }
            FileInfo info = new FileInfo(file);
            ManifestDataItem.FileBackUpPath = file;
            ManifestDataItem.FileSize = info.Length;
            ManifestDataItem.EditTime = info.LastWriteTime.ToString("yyyy-MM-dd HH:mm:ss");
            ManifestDataItem.IsFileExist = true;
        }
    }
}
