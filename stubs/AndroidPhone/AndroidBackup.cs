// Stands in for the Java runtime running abp.jar (the Android backup processor) when this program
// is copied as java.exe: "java -jar abp.jar unpack <backup.ab> <out.tar> [password]" and
// "java -jar abp.jar pack <in.tar> <backup.ab> [password]". The Android backup format is the real
// one: a text header, then the tar zlib-compressed and, with a password, AES-256 encrypted under
// a master key kept in the header, wrapped with a key derived from the password (PBKDF2, SHA-1).
// The emulated phone's "adb backup" and "adb restore" use the same format.
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using ICSharpCode.SharpZipLib.Zip.Compression;
using ICSharpCode.SharpZipLib.Zip.Compression.Streams;

namespace AndroidPhone
{
    public static class AndroidBackup
    {
        private const int Rounds = 10000;

        /// <summary>
        /// Runs abp.jar's command; what it prints. A failure prints the exception as Java does.
        /// </summary>
        public static string RunJar(string[] args)
        {
            if (args.Length < 2 || args[0] != "-jar" || !File.Exists(args[1]))
            {
                return "Error: Unable to access jarfile " + (args.Length > 1 ? args[1] : "") + "\r\n";
            }
            if (args.Length < 5 || (args[2] != "unpack" && args[2] != "pack"))
            {
                return "Usage: pack|unpack <in> <out> [password]\r\n";
            }
            try
            {
                string password = args.Length > 5 ? args[5] : "";
                using (var input = File.OpenRead(args[3]))
                using (var output = File.Create(args[4]))
                {
                    if (args[2] == "unpack")
                    {
                        Unpack(input, output, password);
                    }
                    else
                    {
                        Pack(input, output, password);
                    }
                }
                return "";
            }
            catch (Exception ex)
            {
                File.Delete(args[4]);
                return "Exception in thread \"main\" " + ex.GetType().Name + ": " + ex.Message + "\r\n";
            }
        }

        /// <summary>
        /// Writes the tar as an Android backup, encrypted when a password is given.
        /// </summary>
        public static void Pack(Stream tar, Stream backup, string password)
        {
            var header = new StringBuilder("ANDROID BACKUP\n5\n1\n");
            Stream data = backup;
            if (string.IsNullOrEmpty(password))
            {
                header.Append("none\n");
            }
            else
            {
                byte[] userSalt = Random(64), checksumSalt = Random(64), userIv = Random(16), masterKey = Random(32), masterIv = Random(16);
                var blob = new MemoryStream();
                foreach (var part in new[] { masterIv, masterKey, Checksum(masterKey, checksumSalt) })
                {
                    blob.WriteByte((byte)part.Length);
                    blob.Write(part, 0, part.Length);
                }
                byte[] wrapped;
                using (var aes = Aes(Key(password, userSalt), userIv))
                {
                    wrapped = aes.CreateEncryptor().TransformFinalBlock(blob.ToArray(), 0, (int)blob.Length);
                }
                header.Append("AES-256\n").Append(Hex(userSalt)).Append('\n').Append(Hex(checksumSalt)).Append('\n')
                    .Append(Rounds).Append('\n').Append(Hex(userIv)).Append('\n').Append(Hex(wrapped)).Append('\n');
                data = new CryptoStream(backup, Aes(masterKey, masterIv).CreateEncryptor(), CryptoStreamMode.Write);
            }
            byte[] head = Encoding.ASCII.GetBytes(header.ToString());
            backup.Write(head, 0, head.Length);
            using (var zlib = new DeflaterOutputStream(data, new Deflater(Deflater.BEST_COMPRESSION)) { IsStreamOwner = data != backup })
            {
                tar.CopyTo(zlib);
            }
        }

        /// <summary>
        /// Writes the tar an Android backup holds; a wrong or missing password throws.
        /// </summary>
        public static void Unpack(Stream backup, Stream tar, string password)
        {
            if (ReadLine(backup) != "ANDROID BACKUP")
            {
                throw new InvalidDataException("Invalid Magic");
            }
            int version = int.Parse(ReadLine(backup));
            bool compressed = ReadLine(backup) == "1";
            string encryption = ReadLine(backup);
            Stream data = backup;
            if (encryption == "AES-256")
            {
                if (string.IsNullOrEmpty(password))
                {
                    throw new ArgumentException("Backup encrypted but password not specified");
                }
                byte[] userSalt = FromHex(ReadLine(backup)), checksumSalt = FromHex(ReadLine(backup));
                int rounds = int.Parse(ReadLine(backup));
                byte[] userIv = FromHex(ReadLine(backup)), wrapped = FromHex(ReadLine(backup));
                byte[] blob;
                try
                {
                    using (var aes = Aes(Key(password, userSalt, rounds), userIv))
                    {
                        blob = aes.CreateDecryptor().TransformFinalBlock(wrapped, 0, wrapped.Length);
                    }
                }
                catch (CryptographicException)
                {
                    throw new InvalidDataException("Invalid password or master key checksum.");
                }
                byte[] masterIv = blob.Skip(1).Take(blob[0]).ToArray();
                byte[] masterKey = blob.Skip(2 + blob[0]).Take(blob[1 + blob[0]]).ToArray();
                byte[] checksum = blob.Skip(3 + blob[0] + masterKey.Length).ToArray();
                if (!checksum.SequenceEqual(Checksum(masterKey, checksumSalt, rounds, version)))
                {
                    throw new InvalidDataException("Invalid password or master key checksum.");
                }
                data = new CryptoStream(backup, Aes(masterKey, masterIv).CreateDecryptor(), CryptoStreamMode.Read);
            }
            else if (encryption != "none")
            {
                throw new InvalidDataException("Unknown encryption: " + encryption);
            }
            (compressed ? new InflaterInputStream(data) { IsStreamOwner = false } : data).CopyTo(tar);
        }

        private static byte[] Random(int length)
        {
            var bytes = new byte[length];
            using (var random = RandomNumberGenerator.Create())
            {
                random.GetBytes(bytes);
            }
            return bytes;
        }

        private static byte[] Key(string password, byte[] salt, int rounds = Rounds)
        {
            using (var pbkdf2 = new Rfc2898DeriveBytes(Encoding.UTF8.GetBytes(password), salt, rounds))
            {
                return pbkdf2.GetBytes(32);
            }
        }

        /// <summary>
        /// The master key's checksum: PBKDF2 of its bytes taken as Java chars (sign-extended from
        /// version 2 on, as Android does), UTF-8 encoded.
        /// </summary>
        private static byte[] Checksum(byte[] masterKey, byte[] salt, int rounds = Rounds, int version = 5)
        {
            var chars = masterKey.Select(b => version >= 2 ? (char)(sbyte)b : (char)b).ToArray();
            using (var pbkdf2 = new Rfc2898DeriveBytes(Encoding.UTF8.GetBytes(chars), salt, rounds))
            {
                return pbkdf2.GetBytes(32);
            }
        }

        private static SymmetricAlgorithm Aes(byte[] key, byte[] iv)
        {
            var aes = System.Security.Cryptography.Aes.Create();
            aes.Key = key;
            aes.IV = iv;
            aes.Mode = CipherMode.CBC;
            aes.Padding = PaddingMode.PKCS7;
            return aes;
        }

        private static string Hex(byte[] bytes)
        {
            return string.Concat(bytes.Select(b => b.ToString("X2")));
        }

        private static byte[] FromHex(string hex)
        {
            return Enumerable.Range(0, hex.Length / 2).Select(i => Convert.ToByte(hex.Substring(i * 2, 2), 16)).ToArray();
        }

        private static string ReadLine(Stream stream)
        {
            var line = new StringBuilder();
            int b;
            while ((b = stream.ReadByte()) >= 0 && b != '\n')
            {
                line.Append((char)b);
            }
            return line.ToString();
        }
    }
}
