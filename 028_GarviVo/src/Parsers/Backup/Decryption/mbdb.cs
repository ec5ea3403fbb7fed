using System.Collections.Generic;
using System.IO;
using System.Text;
using Core.MobileBackup;
using Core.MobileBackup.Manifest;
using Core.MobileBackup.Model;
using Utilities.Plist;

namespace GarviVo.Parsers.Backup.Decryption
{
    /// <summary>
    /// Reads a backup's file index (Manifest.mbdb, or Manifest.db from iOS 10 on) into
    /// MBFileRecords, through the backup library's manifest readers.
    /// </summary>
    public static class mbdb
    {
        /// <summary>
        /// The records of the index in backupPath; null when the folder holds none.
        /// </summary>
        public static List<MBFileRecord> ReadMBDB(string backupPath)
        {
            using (ManifestBase manifest = ManifestDBManager.Instance.GetManifestDBContext(backupPath, FormatPlist))
            {
                return manifest == null ? null : manifest.Read(null);
            }
        }

        /// <summary>
        /// The records of a (decrypted) Manifest.db file.
        /// </summary>
        public static List<MBFileRecord> ReadMBSqliteDB(string dbPath)
        {
            return ReadMBDB(Path.GetDirectoryName(dbPath));
        }

        /// <summary>
        /// Plist bytes in the other format: binary when toBinary, else XML.
        /// </summary>
        private static byte[] FormatPlist(bool toBinary, byte[] data)
        {
            object plist = PListReadWrite.readPlist(data);
            return toBinary ? PListReadWrite.writeBinary(plist) : Encoding.UTF8.GetBytes(PListReadWrite.writeXml(plist));
        }
    }
}
