using Project.Enums.Data;

namespace Service.Google.Model
{
    /// <summary>
    /// A file of a backup to transfer: Localpath once it is on this computer, else DownloadUrl.
    /// </summary>
    public class MediaModel
    {
        public string FileName { get; set; }

        public string Localpath { get; set; }

        public string DownloadUrl { get; set; }

        /// <summary>
        /// The kind of file (picture, video, music or document).
        /// </summary>
        public DataCategory FileType { get; set; }
    }
}
