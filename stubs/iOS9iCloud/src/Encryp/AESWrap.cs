using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Parameters;

namespace iOS9iCloud.Encryp
{
    /// <summary>
    /// Stands in for the iOS9iCloud library's AES key wrap (RFC 3394), handing on to BouncyCastle.
    /// </summary>
    public static class AESWrap
    {
        /// <summary>
        /// The unwrapped key; null when the key-encryption key does not fit the wrapped data
        /// (the integrity check fails), as for a wrong passcode.
        /// </summary>
        public static byte[] Unwrap(byte[] kek, byte[] wrapped)
        {
            AesWrapEngine engine = new AesWrapEngine();
            engine.Init(false, new KeyParameter(kek));
            try
            {
                return engine.Unwrap(wrapped, 0, wrapped.Length);
            }
            catch (InvalidCipherTextException)
            {
                return null;
            }
        }
    }
}
