using System.IO;
using System.Linq;
using System.Text;
using GarviVo.Parsers.Backup.Decryption;
using Org.BouncyCastle.Crypto.Digests;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Parameters;
using Xunit;

namespace IPhone.Tests
{
    public class KeybagTests
    {
        private static readonly byte[] ClassKey = Enumerable.Range(1, 32).Select(i => (byte)i).ToArray();
        private static readonly byte[] FileKey = Enumerable.Range(100, 32).Select(i => (byte)i).ToArray();

        private static void Tag(BinaryWriter w, string tag, byte[] value)
        {
            w.Write(Encoding.ASCII.GetBytes(tag));
            w.Write(Int(value.Length));
            w.Write(value);
        }

        private static byte[] Int(int v)
        {
            return new[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v };
        }

        private static byte[] Pbkdf2(Org.BouncyCastle.Crypto.IDigest digest, byte[] password, byte[] salt, int iterations)
        {
            Pkcs5S2ParametersGenerator generator = new Pkcs5S2ParametersGenerator(digest);
            generator.Init(password, salt, iterations);
            return ((KeyParameter)generator.GenerateDerivedMacParameters(256)).GetKey();
        }

        private static byte[] Wrap(byte[] kek, byte[] key)
        {
            AesWrapEngine engine = new AesWrapEngine();
            engine.Init(true, new KeyParameter(kek));
            return engine.Wrap(key, 0, key.Length);
        }

        /// <summary>
        /// A backup keybag as the phone writes it (iOS 10.2 and later): the passcode key is
        /// PBKDF2-SHA256 over DPSL/DPIC, then PBKDF2-SHA1 over SALT/ITER; class 3 is wrapped with it.
        /// </summary>
        private static byte[] BackupKeybag(string password)
        {
            byte[] salt = Encoding.ASCII.GetBytes("salt-salt-salt-s");
            byte[] dpsl = Encoding.ASCII.GetBytes("dpsl-dpsl-dpsl-d");
            byte[] first = Pbkdf2(new Sha256Digest(), Encoding.UTF8.GetBytes(password), dpsl, 1000);
            byte[] kek = Pbkdf2(new Sha1Digest(), first, salt, 10);
            using (MemoryStream ms = new MemoryStream())
            using (BinaryWriter w = new BinaryWriter(ms))
            {
                Tag(w, "VERS", Int(3));
                Tag(w, "TYPE", Int(1));
                Tag(w, "UUID", new byte[16]);
                Tag(w, "WRAP", Int(0));
                Tag(w, "SALT", salt);
                Tag(w, "ITER", Int(10));
                Tag(w, "DPSL", dpsl);
                Tag(w, "DPIC", Int(1000));
                Tag(w, "UUID", Enumerable.Repeat((byte)7, 16).ToArray());
                Tag(w, "CLAS", Int(3));
                Tag(w, "WRAP", Int(2));
                Tag(w, "KTYP", Int(0));
                Tag(w, "WPKY", Wrap(kek, ClassKey));
                w.Flush();
                return ms.ToArray();
            }
        }

        [Fact]
        public void BackupPasswordUnlocksTheClassKeyThatOpensAFileKey()
        {
            Keybag keybag = new Keybag(BackupKeybag("secret"));

            Assert.True(keybag.UnlockBackupKeybagWithPasscode("secret"));
            Assert.Equal(FileKey, keybag.UnwrapKeyForClass(3, Wrap(ClassKey, FileKey)));
        }

        [Fact]
        public void WrongBackupPasswordDoesNotUnlock()
        {
            Keybag keybag = new Keybag(BackupKeybag("secret"));

            Assert.False(keybag.UnlockBackupKeybagWithPasscode("guess"));
            Assert.Null(keybag.UnwrapKeyForClass(3, Wrap(ClassKey, FileKey)));
        }
    }
}
