using System.Collections.Generic;

namespace SqliteDAO.Model
{
    /// <summary>
    /// One photo or video of the camera roll (Photos.sqlite) and the backup files that hold it.
    /// </summary>
    public class PhotoModel
    {
        public int Zpk { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// Path on the phone, e.g. "/DCIM/100APPLE/IMG_0001.JPG".
        /// </summary>
        public string Path { get; set; }

        public int Width { get; set; }

        public int Height { get; set; }

        /// <summary>
        /// Seconds since 2001-01-01 (Apple time).
        /// </summary>
        public double CreatTime { get; set; }

        public double ModifyTime { get; set; }

        public int FileSize { get; set; }

        public PhotoType Type { get; set; }

        /// <summary>
        /// ZKINDSUBTYPE: 2 marks a live photo, whose video part is a .MOV.
        /// </summary>
        public int PhotoKind { get; set; }

        public bool IsVideo { get; set; }

        public bool IsVideoFormat { get; set; }

        public bool IsDeletedPhoto { get; set; }

        public string ThumbnailImageDirectory { get; set; }

        /// <summary>
        /// The backup file holding the original.
        /// </summary>
        public string BackupPath { get; set; }

        public string BackupThumbnailPath { get; set; }

        /// <summary>
        /// Edited versions and live photo parts: backup file path -> path on the phone.
        /// </summary>
        public Dictionary<string, string> AdjustmentsList { get; set; }
    }
}
