using System.IO;

namespace Service.Google.Model
{
    /// <summary>
    /// A WhatsApp backup in a Google account (its info.json there) and, once downloaded, where it
    /// lies on this computer (BackupPath). name is the backup's phone number.
    /// </summary>
    public class InfoModel
    {
        public string ID { get; set; }

        public string name { get; set; }

        public string GoogleAccount { get; set; }

        public string BackupPath { get; set; }

        public string version { get; set; }

        public string time { get; set; }

        public string size { get; set; }

        public string Messages { get; set; }

        public string Photos { get; set; }

        public string Videos { get; set; }

        public string Media_files { get; set; }

        public bool Password_protected { get; set; }

        public string key { get; set; }

        public bool HasKey { get; set; }

        public bool IsAbove14 { get; set; }

        public int ChatCount { get; set; }

        public int CallCount { get; set; }

        public bool FromCloud { get; set; }

        /// <summary>
        /// True once the backup's chat database has been decrypted into
        /// WhatsApp/Databases/db/msgstore.db under BackupPath.
        /// </summary>
        public bool Decrypted { get; set; }

        /// <summary>
        /// Reads Decrypted again from the backup's folder, after its chats were read or decrypted.
        /// </summary>
        public void EncryptionChanged()
        {
            Decrypted = !string.IsNullOrEmpty(BackupPath) && File.Exists(Path.Combine(BackupPath, "WhatsApp", "Databases", "db", "msgstore.db"));
        }
    }
}
