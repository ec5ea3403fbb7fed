using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Modes;
using Org.BouncyCastle.Crypto.Paddings;
using Org.BouncyCastle.Crypto.Parameters;

namespace iOS9iCloud.Encryp.AES
{
    /// <summary>
    /// Stands in for the iOS9iCloud library's AES-CBC, handing on to BouncyCastle.
    /// </summary>
    public static class AES_CBC
    {
        public static readonly byte[] ZERO_IV = new byte[16];

        /// <summary>
        /// Decrypts data; with padding the PKCS#7 padding is removed, without it data must be
        /// whole blocks.
        /// </summary>
        public static byte[] AESDecryptCBC(byte[] data, byte[] key, byte[] iv, bool padding)
        {
            IBlockCipher cbc = new CbcBlockCipher(new AesEngine());
            BufferedBlockCipher cipher = padding
                ? new PaddedBufferedBlockCipher(cbc, new Pkcs7Padding())
                : new BufferedBlockCipher(cbc);
            cipher.Init(false, new ParametersWithIV(new KeyParameter(key), iv));
            return cipher.DoFinal(data);
        }
    }
}
