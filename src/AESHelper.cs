/*
 * Turns text into AES ciphertext written as uppercase hex and back again. Both methods use the
 * same fixed key and IV, so AESDecrypt only recovers text that AESEncrypt produced with this pair.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace LandaTix.Code
{
    /// <summary>
    /// AES加密 (AES-128-CBC, PKCS7): text in an address is written as hexadecimal, as
    /// Encryption.Encrypt writes its DES text.
    /// </summary>
    public static class AESHelper
    {
        /// <summary>
        /// Both methods share these two values, so changing either one makes every hex string
        /// written before it unreadable.
        /// </summary>
        private static byte[] key = Encoding.ASCII.GetBytes("AES_KEY_HERE____");
        private static byte[] iv = Encoding.ASCII.GetBytes("AES_IV_HERE_____");

        public static string AESEncrypt(string text)
        {
            using (Aes aes = Aes.Create())
            using (ICryptoTransform encryptor = aes.CreateEncryptor(key, iv))
            {
                // Null text throws here, before anything is encrypted.
                byte[] data = Encoding.UTF8.GetBytes(text);
                // PKCS7 pads the data to whole 16-byte blocks. For example, 5 bytes of UTF-8
                // become 16 bytes and 32 hex characters, and an empty string still gives one block
                // of 32 characters.
                byte[] ret = encryptor.TransformFinalBlock(data, 0, data.Length);
                StringBuilder sb = new StringBuilder();
                foreach (byte b in ret)
                {
                    sb.AppendFormat("{0:X2}", b);
                }
                return sb.ToString();
            }
        }

        /// <summary>
        /// 解密: the text AESEncrypt wrote; text that is not gives "".
        /// </summary>
        public static string AESDecrypt(string hex)
        {
            try
            {
                // An odd length drops the last character. A non-hex pair, null input or bad
                // padding throws, and the catch turns it into "".
                byte[] data = new byte[hex.Length / 2];
                for (int i = 0; i < data.Length; i++)
                {
                    data[i] = Convert.ToByte(hex.Substring(i * 2, 2), 16);
                }
                using (Aes aes = Aes.Create())
                using (ICryptoTransform decryptor = aes.CreateDecryptor(key, iv))
                {
                    return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(data, 0, data.Length));
                }
            }
            catch
            {
                return "";
            }
        }
    }
}
