using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using Google.Protobuf;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Digests;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Modes;
using Org.BouncyCastle.Crypto.Parameters;
using Service.Google.Model;

namespace Service.Google.Service
{
    /// <summary>
    /// Opens a WhatsApp end-to-end encrypted backup (its .crypt15 databases) with the backup's
    /// 64-digit key. A file holds one byte, the size of the protobuf header that follows (after a
    /// 0x01 byte when the header carries a feature table); the header's field 3 holds the IV in its
    /// field 1. Then comes the AES-256-GCM encrypted, zlib-compressed database with its 16-byte tag,
    /// and for the message store an MD5 of all before it. The AES key is HKDF-SHA256 of the key's
    /// 32 bytes (zero salt, info "backup encryption").
    /// </summary>
    public static class WhatsAppEncryptedBackup
    {
        /// <summary>
        /// Decrypts the downloaded backup's databases (files/Databases/*.db.crypt15) into
        /// WhatsApp/Databases/db under its BackupPath and copies its files/Media into WhatsApp/Media,
        /// where the chats' attachments are read; false, writing nothing, when key does not open
        /// them all.
        /// </summary>
        public static bool Decrypt(InfoModel backup, string key)
        {
            byte[] aesKey = DeriveKey(key);
            string folder = Path.Combine(backup.BackupPath, "files", "Databases");
            string[] files = Directory.Exists(folder) ? Directory.GetFiles(folder, "*.db.crypt15") : new string[0];
            var databases = files.ToDictionary(Path.GetFileNameWithoutExtension, file => aesKey == null ? null : Open(File.ReadAllBytes(file), aesKey));
            if (!databases.Any() || databases.Values.Contains(null))
            {
                return false;
            }
            string target = Path.Combine(backup.BackupPath, "WhatsApp", "Databases", "db");
            Directory.CreateDirectory(target);
            foreach (var database in databases)
            {
                File.WriteAllBytes(Path.Combine(target, database.Key), database.Value);
            }
            // The chats name their media as WhatsApp names it on the phone ("Media/..."), read
            // under WhatsApp; files/Media stays as it is for the media category.
            string downloaded = Path.Combine(backup.BackupPath, "files");
            string media = Path.Combine(downloaded, "Media");
            foreach (string file in Directory.Exists(media) ? Directory.GetFiles(media, "*", SearchOption.AllDirectories) : new string[0])
            {
                string copy = Path.Combine(backup.BackupPath, "WhatsApp", file.Substring(downloaded.Length + 1));
                Directory.CreateDirectory(Path.GetDirectoryName(copy));
                File.Copy(file, copy, true);
            }
            backup.EncryptionChanged();
            return true;
        }

        /// <summary>
        /// The AES key of the 64 hex digits (spaces between the groups allowed); null when key is not that.
        /// </summary>
        private static byte[] DeriveKey(string key)
        {
            string hex = (key ?? "").Replace(" ", "");
            if (hex.Length != 64 || !hex.All(Uri.IsHexDigit))
            {
                return null;
            }
            byte[] root = Enumerable.Range(0, 32).Select(i => Convert.ToByte(hex.Substring(i * 2, 2), 16)).ToArray();
            var hkdf = new HkdfBytesGenerator(new Sha256Digest());
            hkdf.Init(new HkdfParameters(root, null, Encoding.ASCII.GetBytes("backup encryption")));
            byte[] aesKey = new byte[32];
            hkdf.GenerateBytes(aesKey, 0, aesKey.Length);
            return aesKey;
        }

        /// <summary>
        /// The database in one encrypted file; null when the key does not open it.
        /// </summary>
        private static byte[] Open(byte[] file, byte[] aesKey)
        {
            int start = file[1] == 1 ? 2 : 1;
            int body = start + file[0];
            byte[] cipher = Field(new CodedInputStream(file, start, file[0]), 3);
            byte[] iv = cipher == null ? null : Field(new CodedInputStream(cipher), 1);
            // The tag ends the file, or sits before the message store's MD5.
            foreach (int end in new[] { file.Length - 16, file.Length })
            {
                try
                {
                    var gcm = new GcmBlockCipher(new AesEngine());
                    gcm.Init(false, new AeadParameters(new KeyParameter(aesKey), 128, iv));
                    byte[] plain = new byte[gcm.GetOutputSize(end - body)];
                    gcm.DoFinal(plain, gcm.ProcessBytes(file, body, end - body, plain, 0));
                    using (var zlib = new DeflateStream(new MemoryStream(plain, 2, plain.Length - 2), CompressionMode.Decompress))
                    using (var database = new MemoryStream())
                    {
                        zlib.CopyTo(database);
                        return database.ToArray();
                    }
                }
                catch (InvalidCipherTextException)
                {
                }
            }
            return null;
        }

        /// <summary>
        /// The bytes of a length-delimited field of a protobuf message; null when it has none.
        /// </summary>
        private static byte[] Field(CodedInputStream message, int number)
        {
            for (uint tag = message.ReadTag(); tag != 0; tag = message.ReadTag())
            {
                if (WireFormat.GetTagFieldNumber(tag) == number)
                {
                    return message.ReadBytes().ToByteArray();
                }
                message.SkipLastField();
            }
            return null;
        }
    }
}
