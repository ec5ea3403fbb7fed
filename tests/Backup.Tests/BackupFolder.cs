using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Org.BouncyCastle.Crypto.Digests;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Parameters;

namespace Backup.Tests
{
    /// <summary>
    /// An iPhone backup folder as iTunes leaves it on the PC: Manifest.plist, Manifest.db and the
    /// files stored under their key (SHA-1 of "domain-path") in a folder named by its first two
    /// characters.
    /// </summary>
    internal class BackupFolder : IDisposable
    {
        public BackupFolder()
        {
            Path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "backup-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path);
        }

        public string Path { get; }

        public static string Key(string domain, string relativePath)
        {
            using (var sha1 = SHA1.Create())
            {
                return string.Concat(sha1.ComputeHash(Encoding.UTF8.GetBytes(domain + "-" + relativePath)).Select(b => b.ToString("x2")));
            }
        }

        public string StoredFile(string key)
        {
            string folder = System.IO.Path.Combine(Path, key.Substring(0, 2));
            Directory.CreateDirectory(folder);
            return System.IO.Path.Combine(folder, key);
        }

        /// <summary>
        /// Writes Manifest.db with one Files row for each (domain, path, content) and stores each
        /// content under its key; a null content gives a row without a stored file.
        /// </summary>
        public void WriteManifestDb(params (string domain, string path, byte[] content)[] files)
        {
            using (var connection = Open(System.IO.Path.Combine(Path, "Manifest.db")))
            {
                Execute(connection, "CREATE TABLE Files (fileID TEXT PRIMARY KEY, domain TEXT, relativePath TEXT, flags INTEGER, file BLOB)");
                foreach (var file in files)
                {
                    string key = Key(file.domain, file.path);
                    Execute(connection, "INSERT INTO Files VALUES (@p0, @p1, @p2, 1, NULL)", key, file.domain, file.path);
                    if (file.content != null)
                    {
                        File.WriteAllBytes(StoredFile(key), file.content);
                    }
                }
            }
        }

        public void WriteManifestPlist(bool encrypted, byte[] keyBag)
        {
            var xml = new StringBuilder("<?xml version=\"1.0\" encoding=\"UTF-8\"?><plist version=\"1.0\"><dict>");
            xml.Append("<key>IsEncrypted</key>").Append(encrypted ? "<true/>" : "<false/>");
            xml.Append("<key>Version</key><string>10.0</string>");
            if (keyBag != null)
            {
                xml.Append("<key>BackupKeyBag</key><data>").Append(Convert.ToBase64String(keyBag)).Append("</data>");
            }
            xml.Append("</dict></plist>");
            File.WriteAllText(System.IO.Path.Combine(Path, "Manifest.plist"), xml.ToString());
        }

        /// <summary>
        /// A backup key bag (iOS 10.2 and later) whose class keys are wrapped with the key derived
        /// from the password.
        /// </summary>
        public static byte[] KeyBag(string password)
        {
            byte[] salt = Enumerable.Range(1, 20).Select(i => (byte)i).ToArray();
            byte[] dpsl = Enumerable.Range(30, 20).Select(i => (byte)i).ToArray();
            byte[] key = PBKDF2(new Sha1Digest(), PBKDF2(new Sha256Digest(), Encoding.UTF8.GetBytes(password), dpsl, 10), salt, 10);
            var blob = new MemoryStream();
            Tag(blob, "VERS", Int(3));
            Tag(blob, "TYPE", Int(1));
            Tag(blob, "UUID", new byte[16]);
            Tag(blob, "WRAP", Int(0));
            Tag(blob, "SALT", salt);
            Tag(blob, "ITER", Int(10));
            Tag(blob, "DPIC", Int(10));
            Tag(blob, "DPSL", dpsl);
            foreach (int clas in new[] { 1, 2, 3 })
            {
                var wrap = new Rfc3394WrapEngine(new AesEngine());
                wrap.Init(true, new KeyParameter(key));
                byte[] classKey = Enumerable.Repeat((byte)clas, 32).ToArray();
                Tag(blob, "UUID", Enumerable.Repeat((byte)clas, 16).ToArray());
                Tag(blob, "CLAS", Int(clas));
                Tag(blob, "WRAP", Int(3));
                Tag(blob, "KTYP", Int(0));
                Tag(blob, "WPKY", wrap.Wrap(classKey, 0, classKey.Length));
            }
            return blob.ToArray();
        }

        public static SQLiteConnection Open(string dbPath)
        {
            var connection = new SQLiteConnection("Data Source=" + dbPath + ";Version=3;");
            connection.Open();
            return connection;
        }

        public static void Execute(SQLiteConnection connection, string sql, params object[] values)
        {
            using (var command = new SQLiteCommand(sql, connection))
            {
                for (int i = 0; i < values.Length; i++)
                {
                    command.Parameters.AddWithValue("@p" + i, values[i]);
                }
                command.ExecuteNonQuery();
            }
        }

        private static byte[] PBKDF2(Org.BouncyCastle.Crypto.IDigest digest, byte[] password, byte[] salt, int iterations)
        {
            var generator = new Pkcs5S2ParametersGenerator(digest);
            generator.Init(password, salt, iterations);
            return ((KeyParameter)generator.GenerateDerivedMacParameters(256)).GetKey();
        }

        private static byte[] Int(int value)
        {
            return Enumerable.Reverse(BitConverter.GetBytes(value)).ToArray();
        }

        private static void Tag(Stream blob, string tag, byte[] value)
        {
            blob.Write(Encoding.ASCII.GetBytes(tag), 0, 4);
            blob.Write(Int(value.Length), 0, 4);
            blob.Write(value, 0, value.Length);
        }

        public void Dispose()
        {
            SQLiteConnection.ClearAllPools();
            try
            {
                Directory.Delete(Path, true);
            }
            catch (IOException)
            {
            }
        }
    }
}
