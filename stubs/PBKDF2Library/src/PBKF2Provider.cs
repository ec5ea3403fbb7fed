using System;
using System.Security.Cryptography;
using System.Text;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Digests;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Parameters;

namespace PBKDF2Library
{
    /// <summary>
    /// Stands in for the PBKDF2Library: PBKDF2 (RFC 2898) keyed by the HMAC type given
    /// (HMACSHA1, HMACSHA256, HMACSHA512), handing on to BouncyCastle.
    /// </summary>
    public static class PBKF2Provider
    {
        public static DeriveBytes GetProvider<T>(string password, byte[] salt, int iterations) where T : HMAC
        {
            return GetProvider<T>(Encoding.UTF8.GetBytes(password), salt, iterations);
        }

        public static DeriveBytes GetProvider<T>(byte[] password, byte[] salt, int iterations) where T : HMAC
        {
            IDigest digest;
            if (typeof(T) == typeof(HMACSHA256)) digest = new Sha256Digest();
            else if (typeof(T) == typeof(HMACSHA512)) digest = new Sha512Digest();
            else if (typeof(T) == typeof(HMACSHA1)) digest = new Sha1Digest();
            else throw new NotSupportedException(typeof(T).Name);
            return new Pbkdf2DeriveBytes(digest, password, salt, iterations);
        }

        private class Pbkdf2DeriveBytes : DeriveBytes
        {
            private readonly IDigest _digest;
            private readonly byte[] _password;
            private readonly byte[] _salt;
            private readonly int _iterations;
            private byte[] _derived = new byte[0];
            private int _position;

            public Pbkdf2DeriveBytes(IDigest digest, byte[] password, byte[] salt, int iterations)
            {
                _digest = digest;
                _password = password;
                _salt = salt;
                _iterations = iterations;
            }

            /// <summary>
            /// The next cb bytes of the derived key stream.
            /// </summary>
            public override byte[] GetBytes(int cb)
            {
                int needed = _position + cb;
                if (_derived.Length < needed)
                {
                    Pkcs5S2ParametersGenerator generator = new Pkcs5S2ParametersGenerator(_digest);
                    generator.Init(_password, _salt, _iterations);
                    _derived = ((KeyParameter)generator.GenerateDerivedMacParameters(needed * 8)).GetKey();
                }
                byte[] result = new byte[cb];
                Array.Copy(_derived, _position, result, 0, cb);
                _position += cb;
                return result;
            }

            public override void Reset()
            {
                _position = 0;
            }
        }
    }
}
