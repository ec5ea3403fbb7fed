namespace SqliteDAO.Model
{
    /// <summary>
    /// One file downloaded from an iCloud backup, as listed in the download_file table of
    /// iCloudData.db.
    /// </summary>
    public class iCloudCacheModel
    {
        public string Domain { get; set; }

        public string FileName { get; set; }

        public int FileSize { get; set; }

        public string RelativePath { get; set; }

        /// <summary>
        /// Where the downloaded file lies on this computer.
        /// </summary>
        public string SavePath { get; set; }
    }
}
