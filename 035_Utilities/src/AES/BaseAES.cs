using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Utilities.AES
{
    /// <summary>
    /// Encrypts short values kept in the program's own settings (AES, key fixed in the program, a
    /// fresh IV in front of each value, Base64 text). Text that does not decrypt gives null.
    /// </summary>
    public static class BaseAES
    {
        private static readonly byte[] Key = SHA256.Create().ComputeHash(Encoding.UTF8.GetBytes("Utilities.AES.BaseAES"));

        public static string EncryptData(string plainText)
        {
            if (plainText == null)
            {
                return null;
            }
            using (var aes = Aes.Create())
            {
                aes.Key = Key;
                aes.GenerateIV();
                using (var output = new MemoryStream())
                {
                    output.Write(aes.IV, 0, aes.IV.Length);
                    using (var crypto = new CryptoStream(output, aes.CreateEncryptor(), CryptoStreamMode.Write))
                    {
                        byte[] data = Encoding.UTF8.GetBytes(plainText);
                        crypto.Write(data, 0, data.Length);
                    }
                    return Convert.ToBase64String(output.ToArray());
                }
            }
        }

        public static string DecryptData(string cipherText)
        {
            if (string.IsNullOrEmpty(cipherText))
            {
                return null;
            }
            try
            {
                byte[] data = Convert.FromBase64String(cipherText);
                using (var aes = Aes.Create())
                {
                    aes.Key = Key;
                    byte[] iv = new byte[aes.BlockSize / 8];
                    Array.Copy(data, iv, iv.Length);
                    aes.IV = iv;
                    using (var decryptor = aes.CreateDecryptor())
                    {
                        byte[] plain = decryptor.TransformFinalBlock(data, iv.Length, data.Length - iv.Length);
                        return Encoding.UTF8.GetString(plain);
                    }
                }
            }
            catch (Exception ex) when (ex is FormatException || ex is CryptographicException || ex is ArgumentException)
            {
                return null;
            }
        }
    }
}
