using System;
using System.Diagnostics;
using System.Security.Cryptography;
using System.Text;
using System.Web;

namespace Utilities.EncryptAndDecrypt
{
    /// <summary>
    /// Encrypts the account values the program keeps (e-mail, order id) with AES and a key fixed
    /// in the program, as Base64 text; the same text always gives the same result, so encrypted
    /// values can be compared. Text that does not decrypt gives "".
    /// </summary>
    public static class AESManage
    {
        private static readonly byte[] Key = SHA256.Create().ComputeHash(Encoding.UTF8.GetBytes("Utilities.EncryptAndDecrypt.AESManage"));
        private static readonly byte[] IV = MD5.Create().ComputeHash(Encoding.UTF8.GetBytes("Utilities.EncryptAndDecrypt.AESManage"));

        /// <summary>
        /// isUrlEncode: the Base64 text is URL-encoded as well.
        /// </summary>
        public static string AESEncrypt(this string plainText, bool isUrlEncode = false)
        {
            if (string.IsNullOrEmpty(plainText))
            {
                return "";
            }
            using (var aes = Aes.Create())
            using (var encryptor = aes.CreateEncryptor(Key, IV))
            {
                byte[] data = Encoding.UTF8.GetBytes(plainText);
                string text = Convert.ToBase64String(encryptor.TransformFinalBlock(data, 0, data.Length));
                return isUrlEncode ? HttpUtility.UrlEncode(text) : text;
            }
        }

        public static string AESDecrypt(this string cipherText, bool isUrlEncode = false)
        {
            if (string.IsNullOrEmpty(cipherText))
            {
                return "";
            }
            try
            {
                string text = isUrlEncode ? HttpUtility.UrlDecode(cipherText) : cipherText;
                byte[] data = Convert.FromBase64String(text);
                using (var aes = Aes.Create())
                using (var decryptor = aes.CreateDecryptor(Key, IV))
                {
                    return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(data, 0, data.Length));
                }
            }
            catch (Exception ex) when (ex is FormatException || ex is CryptographicException || ex is ArgumentException)
            {
                Trace.TraceWarning("decrypt failed: " + ex.Message);
                return "";
            }
        }
    }
}
