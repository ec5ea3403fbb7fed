namespace GarviVo.Transfer.Entity
{
    /// <summary>
    /// One file (or folder) to copy between the device and the computer.
    /// </summary>
    public class FileTransInfo
    {
        public string SourcePath { get; set; } = "";
        public string TargetPath { get; set; } = "";
        public string FileName { get; set; } = "";
        public long FileSize { get; set; }
        public string FileType { get; set; } = "";
        public bool IsDirectory { get; set; }

        /// <summary>
        /// The app the file belongs to, for files of an app's container.
        /// </summary>
        public string AppKey { get; set; } = "";

        /// <summary>
        /// What an app archive holds.
        /// </summary>
        public IPhoneConnector.ArchiveTypeEnum archiveType { get; set; }
    }
}
