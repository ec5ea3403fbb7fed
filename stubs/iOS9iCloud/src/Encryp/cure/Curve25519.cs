using Org.BouncyCastle.Math.EC.Rfc7748;

namespace iOS9iCloud.Encryp.cure
{
    /// <summary>
    /// Stands in for the iOS9iCloud library's Curve25519, handing on to BouncyCastle's X25519.
    /// </summary>
    public static class Curve25519
    {
        /// <summary>
        /// The 32-byte shared secret of the other side's public key and my private key.
        /// </summary>
        public static byte[] Agreement(byte[] publicKey, byte[] privateKey)
        {
            byte[] secret = new byte[X25519.PointSize];
            X25519.ScalarMult(privateKey, 0, publicKey, 0, secret, 0);
            return secret;
        }
    }
}
