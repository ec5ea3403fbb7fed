using System;
using Project.DB.WhatsApp.AndroidEntity;
using Project.DB.WhatsApp.Entity;

namespace Project.DB.WhatsApp.Model
{
    /// <summary>
    /// The media of a WAMessage: the file (its path on the phone and in a backup) and what
    /// describes it. iOS keeps a picture's width and height in Longitude and Latitude.
    /// </summary>
    public class WAMedia
    {
        public string AuthorName { get; set; }

        public long FileSize { get; set; }

        public double Latitude { get; set; }

        public double Longitude { get; set; }

        public string MediaCaption { get; set; }

        public long MediaDuration { get; set; }

        public string MediaHash { get; set; }

        public string MediaName { get; set; }

        public long? MediaType { get; set; }

        public string VCardName { get; set; }

        public string VCardString { get; set; }

        /// <summary>
        /// The file's path on the phone, relative to the app's media folder.
        /// </summary>
        public string MediaLocalPath { get; set; }

        /// <summary>
        /// Where an iPhone backup keeps the file: "xx\xxxx..." (its key and the key's first two
        /// characters).
        /// </summary>
        public string iOSManifestPath { get; set; }

        /// <summary>
        /// Where the file goes on an Android phone, relative to its WhatsApp folder.
        /// </summary>
        public string iOSToAndroidPath { get; set; }

        /// <summary>
        /// Where an Android file goes on another Android phone, relative to its WhatsApp folder
        /// (e.g. "Media/WhatsApp Images/IMG-1.jpg").
        /// </summary>
        public string AndroidToAndroidPath { get; set; }

        public int MediaOrigin { get; set; }

        public string MediaUrl { get; set; }

        public DateTime MediaUrlDate { get; set; }

        public string MimeType { get; set; }

        public string ThumbnailPath { get; set; }

        public string DirectPath { get; set; }

        public byte[] MediaKey { get; set; }

        public ZWAMEDIAITEM iOSData { get; set; }

        public message_media AndroidData { get; set; }

        /// <summary>
        /// Sets AndroidToAndroidPath from MediaLocalPath: the path from its "Media/" folder on,
        /// or nothing when the file lies in no such folder.
        /// </summary>
        public void CreateManifest()
        {
            string path = (MediaLocalPath ?? "").Replace('\\', '/');
            int media = path.IndexOf("Media/", StringComparison.Ordinal);
            AndroidToAndroidPath = media >= 0 ? path.Substring(media) : null;
        }
    }
}
