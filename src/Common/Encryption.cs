/*
 * Turns strings into hash digests and into reversible DES ciphertext, with no state except the two
 * static byte arrays. Each hash helper hashes the UTF-8 bytes of its input once and formats the
 * digest; they differ only in algorithm and in the case, padding or length of the text. DESEncrypt
 * and DESDecrypt share the class-level key and IV and form a Base64 round trip. Encrypt and
 * Decrypt take the key from the caller, reuse it as the IV, form an uppercase-hex round trip, and
 * turn any exception into an empty string.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace LandaTix.Code.Common
{
    /// <summary>
    /// 加密类
    /// </summary>
    public class Encryption//加密
    {
        /// <summary>
        /// DES needs an 8-byte key and IV, and text encrypted by DESEncrypt can only be read back
        /// by DESDecrypt with this same pair.
        /// </summary>
        private static byte[] key = Encoding.ASCII.GetBytes("KEY_HERE");
        private static byte[] iv = Encoding.ASCII.GetBytes("IV__HERE");

        /// <summary>
        /// MD5加密不可逆
        /// </summary>
        public static string GetMD5(string myString) {
            MD5 md5 = new MD5CryptoServiceProvider();
            byte[] md5source = Encoding.UTF8.GetBytes(myString);
            byte[] md5Data = md5.ComputeHash(md5source);
            // Starts as null, but the concatenation below treats null as empty, and MD5 always
            // gives 16 bytes, so the result is never null.
            string pwd = null;
            for (int i = 0; i < md5Data.Length; i++) {
                // "x2" pads every byte to two lowercase digits, for example 0x0A gives "0a", so
                // the result is always 32 characters.
                pwd += md5Data[i].ToString("x2");
            }
            return pwd;
        }

        /// <summary>
        /// md5 加密（不可逆  文件下载发送协议部分使用）
        /// </summary>
        /// <param name="source"></param>
        public static string EncryptWithMD5(string source) {
            // Gives the same 32-character lowercase hex as GetMD5 for the same input.
            byte[] sor = Encoding.UTF8.GetBytes(source);
            MD5 md = MD5.Create();
            byte[] result = md.ComputeHash(sor);
            StringBuilder strBuilder = new StringBuilder();
            for (int i = 0; i < result.Length; i++) {
                strBuilder.Append(result[i].ToString("x2"));
            }
            return strBuilder.ToString();
        }

        /// <summary>
        /// 由于MD5加密进行修改
        /// </summary>
        /// <param name="password"></param>
        /// <returns></returns>
        [Obsolete("请使用EncryptWithMD5进行加密,防止与JS端MD5加密不同")]
        public static string Encrypt32Bit(string password) {
            string name = "";
            MD5 provider = MD5.Create();
            byte[] buffer = provider.ComputeHash(Encoding.UTF8.GetBytes(password));
            for (int index = 0; index < buffer.Length; index++) {
                // "X" has no padding, so 0x0A gives "A" rather than "0A"; the result is 16 to 32
                // uppercase characters and differs from the two-digit forms.
                name += buffer[index].ToString("X");
            }
            return name;
        }

        /// <summary>
        /// 进行MD5加密(第一种方案)16位
        /// </summary>
        /// <param name="password"></param>
        /// <returns></returns>
        public static string Encrypt16Bit(string password) {
            MD5 crypt = new MD5CryptoServiceProvider();
            // Takes 8 of the 16 digest bytes starting at index 4, so the output equals characters
            // 8 to 23 of the 32-character hex, in uppercase; for example, bytes 4 to 11 come out
            // as "1A-2B-…" before the dashes are removed.
            string strpass = BitConverter.ToString(crypt.
            ComputeHash(Encoding.UTF8.GetBytes(password)), 4, 8);
            strpass = strpass.Replace("-", "");
            return strpass;
        }

        /// <summary>
        /// MD5加密(第二种方案)
        /// </summary>
        /// <param name="password"></param>
        /// <returns></returns>
        public static string Encrypt64Bit(string password) {
            MD5 md = MD5.Create();
            byte[] Hashpass = md.ComputeHash(Encoding.UTF8.GetBytes(password));
            // A 16-byte digest always encodes to 24 Base64 characters ending in "==".
            string strPass = Convert.ToBase64String(Hashpass);
            return strPass;
        }

        /// <summary>
        /// DES加密(加密加密)

        /// </summary>
        /// <param name="inputString"></param>

        /// <returns></returns>

        public static string DESEncrypt(string inputString) {
            MemoryStream stream = null;
            CryptoStream stream2 = null;
            StreamWriter writer = null;
            DESCryptoServiceProvider service = new DESCryptoServiceProvider();

            try {
                stream = new MemoryStream();
                // The default DES padding is PKCS7, so the ciphertext is always a whole number of
                // 8-byte blocks; empty input still yields one full padding block.
                stream2 = new CryptoStream(stream, service.CreateEncryptor(key, iv), CryptoStreamMode.Write);
                writer = new StreamWriter(stream2);
                writer.Write(inputString);
                // Pushes the characters the writer has buffered into the crypto stream; without
                // this the final block would miss them.
                writer.Flush();
                // Pads and writes the last block into the memory stream, which must happen before
                // it is read below.
                stream2.FlushFinalBlock();
                // GetBuffer can be longer than the data written, so Length bounds the read; for
                // example, 5 input bytes become 8 cipher bytes and 12 Base64 characters.
                return Convert.ToBase64String(stream.GetBuffer(), 0, (int)stream.Length);
            } finally {
                // Closes from the outermost wrapper inward; each wrapper also closes the stream
                // beneath it.
                if (writer != null) {
                    writer.Close();
                }
                if (stream2 != null) {
                    stream2.Close();
                }
                if (stream != null) {
                    stream.Close();
                }
            }
        }



        /// <summary>
        /// 进行DES解密。(解密加密)

        /// </summary>
        /// <param name="inputString"></param>
        /// <returns></returns>
        public static string DESDecrypt(string inputString) {
            MemoryStream stream = null;
            CryptoStream stream2 = null;
            StreamReader reader = null;
            DESCryptoServiceProvider service = new DESCryptoServiceProvider();

            try {
                // Input that is not valid Base64 throws FormatException here; nothing is caught,
                // so it reaches the caller after the streams are closed.
                stream = new MemoryStream(Convert.FromBase64String(inputString));
                stream2 = new CryptoStream(stream, service.CreateDecryptor(key, iv), CryptoStreamMode.Read);
                reader = new StreamReader(stream2);
                // Reading to the end strips the padding; a wrong key or damaged ciphertext makes
                // the crypto stream throw instead of returning text.
                return reader.ReadToEnd();
            } finally {
                if (reader != null) {
                    reader.Close();
                }
                if (stream2 != null) {
                    stream2.Close();
                }
                if (stream != null) {
                    stream.Close();
                }
            }
        }





        /// <summary>
        /// DES加密（以sKey为密钥，输出十六进制）
        /// </summary>
        /// <param name="pToEncrypt"></param>
        /// <param name="sKey"></param>
        /// <returns></returns>
        public static string Encrypt(string pToEncrypt, string sKey) {
            byte[] inputByteArray;

            try {
                DESCryptoServiceProvider des = new DESCryptoServiceProvider();
                inputByteArray = Encoding.UTF8.GetBytes(pToEncrypt);
                // sKey must be exactly 8 ASCII characters, because the DES key setter throws on
                // any other length and the catch below then returns "".
                des.Key = Encoding.ASCII.GetBytes(sKey);
                // The same 8 bytes serve as the IV, so Decrypt must get the same sKey to reverse
                // this.
                des.IV = Encoding.ASCII.GetBytes(sKey);


                MemoryStream ms = new MemoryStream();
                CryptoStream cs = new CryptoStream(ms, des.CreateEncryptor(), CryptoStreamMode.Write);

                // Uses the default PKCS7 padding, so even empty input gives 8 cipher bytes, which
                // is 16 hex characters.
                cs.Write(inputByteArray, 0, inputByteArray.Length);
                cs.FlushFinalBlock();

                StringBuilder ret = new StringBuilder();
                byte[] b = ms.ToArray();
                int i;
                for (i = 0; i < b.Length; i++) {
                    byte ib = b[i];
                    // Each byte becomes two uppercase digits, so the output length is twice the
                    // ciphertext length; 5 input bytes give 16 characters.
                    ret.AppendFormat("{0:X2}", ib);
                }
                return ret.ToString();
            } catch {

                // Because valid input always yields at least 16 characters, an empty result means
                // only that some step threw.
                return "";
            }
        }

        /// <summary>
        /// 解密
        /// </summary>
        /// <param name="pToDecrypt"></param>
        /// <param name="sKey"></param>
        /// <returns></returns>
        public static string Decrypt(string pToDecrypt, string sKey) {
            byte[] inputByteArray;

            try {
                DESCryptoServiceProvider des = new DESCryptoServiceProvider();
                // Integer division floors the length, so a trailing odd character is never read.
                inputByteArray = new byte[pToDecrypt.Length / 2];

                des.Key = Encoding.ASCII.GetBytes(sKey);
                des.IV = Encoding.ASCII.GetBytes(sKey);

                MemoryStream ms = new MemoryStream();
                CryptoStream cs = new CryptoStream(ms, des.CreateDecryptor(), CryptoStreamMode.Write);
                int x;
                for (x = 0; x < pToDecrypt.Length / 2; x++) {
                    // Parses each pair as base 16, so "AF" becomes 175; a non-hex pair throws and
                    // ends in the empty result below.
                    int i = Convert.ToInt32(pToDecrypt.Substring(x * 2, 2), 16);
                    inputByteArray[x] = (byte)i;
                }

                cs.Write(inputByteArray, 0, inputByteArray.Length);
                // Checks and strips the padding, throwing on a wrong key or damaged data, which
                // also yields "".
                cs.FlushFinalBlock();
                // Bytes are read as UTF-8, matching the encoding used by Encrypt.
                return Encoding.UTF8.GetString(ms.ToArray());
            } catch {
                return "";
            }
        }

        #region SHA加密
        /// <summary>
        /// sha-1加密
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static string SHA_1(string str) {
            SHA1CryptoServiceProvider csp = new SHA1CryptoServiceProvider();
            byte[] byteSource = Encoding.UTF8.GetBytes(str);
            byte[] byteCrypto = csp.ComputeHash(byteSource);
            // Clear only releases the provider; the digest already sits in byteCrypto, which the
            // loop reads.
            csp.Clear();
            string sign = "";
            string temp = "";
            // Count() is the LINQ extension, which is why System.Linq is imported; it equals
            // Length for the array.
            for (int i = 0; i < byteCrypto.Count(); i++) {
                long t = byteCrypto[i];
                // Integer division keeps the high nibble.
                t /= 16;
                char num = '\0';
                if (t > 9) {
                    // Values 10 to 15 map to 'A' to 'F'; for example, 0xAF is 175, and 175 / 16 =
                    // 10 gives 'A'.
                    num = (char)((t -= 10) + 'A');
                    temp = num.ToString();
                } else {
                    num = (char)(t + '0');
                    temp = num.ToString();
                }
                t = byteCrypto[i];
                // The remainder keeps the low nibble; 175 % 16 = 15 gives 'F', so the byte becomes
                // "AF".
                t %= 16;
                if (t > 9) {
                    num = (char)((t -= 10) + 'A');
                    temp += num.ToString();
                } else {
                    num = (char)(t + '0');
                    temp += num.ToString();
                }
                // Each byte adds two uppercase characters, so SHA-1 output is always 40
                // characters.
                sign += temp;
            }
            return sign;
        }

        /// <summary>
        /// sha-256加密
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static string SHA_256(string str) {
            SHA256CryptoServiceProvider csp = new SHA256CryptoServiceProvider();
            byte[] byteSource = Encoding.UTF8.GetBytes(str);
            byte[] byteCrypto = csp.ComputeHash(byteSource);
            csp.Clear();
            string sign = "";
            string temp = "";
            for (int i = 0; i < byteCrypto.Count(); i++) {
                // Despite its name, this holds the current digest byte, split into two nibbles as
                // in SHA_1.
                long time = byteCrypto[i];
                time /= 16;
                char num = '\0';
                if (time > 9) {
                    num = (char)((time -= 10) + 'A');
                    temp = num.ToString();
                } else {
                    num = (char)(time + '0');
                    temp = num.ToString();
                }
                time = byteCrypto[i];
                time %= 16;
                if (time > 9) {
                    num = (char)((time -= 10) + 'A');
                    temp += num.ToString();
                } else {
                    num = (char)(time + '0');
                    temp += num.ToString();
                }
                // 32 digest bytes give 64 uppercase hex characters.
                sign += temp;
            }
            return sign;
        }
        /// <summary>
        /// sha-384加密
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static string SHA_384(string str) {
            // Uses the same nibble-to-hex loop as SHA_1, over a 48-byte digest.
            SHA384CryptoServiceProvider csp = new SHA384CryptoServiceProvider();
            byte[] byteSource = Encoding.UTF8.GetBytes(str);
            byte[] byteCrypto = csp.ComputeHash(byteSource);
            csp.Clear();
            string sign = "";
            string temp = "";
            for (int i = 0; i < byteCrypto.Count(); i++) {
                long t = byteCrypto[i];
                t /= 16;
                char num = '\0';
                if (t > 9) {
                    num = (char)((t -= 10) + 'A');
                    temp = num.ToString();
                } else {
                    num = (char)(t + '0');
                    temp = num.ToString();
                }
                t = byteCrypto[i];
                t %= 16;
                if (t > 9) {
                    num = (char)((t -= 10) + 'A');
                    temp += num.ToString();
                } else {
                    num = (char)(t + '0');
                    temp += num.ToString();
                }
                // The result is always 96 uppercase characters.
                sign += temp;
            }
            return sign;
        }
        /// <summary>
        /// sha-512加密
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static string SHA_512(string str) {
            // Uses the same nibble-to-hex loop, over a 64-byte digest.
            SHA512CryptoServiceProvider csp = new SHA512CryptoServiceProvider();
            byte[] byteSource = Encoding.UTF8.GetBytes(str);
            byte[] byteCrypto = csp.ComputeHash(byteSource);
            csp.Clear();
            string sign = "";
            string temp = "";
            for (int i = 0; i < byteCrypto.Count(); i++) {
                long t = byteCrypto[i];
                t /= 16;
                char num = '\0';
                if (t > 9) {
                    num = (char)((t -= 10) + 'A');
                    temp = num.ToString();
                } else {
                    num = (char)(t + '0');
                    temp = num.ToString();
                }
                t = byteCrypto[i];
                t %= 16;
                if (t > 9) {
                    num = (char)((t -= 10) + 'A');
                    temp += num.ToString();
                } else {
                    num = (char)(t + '0');
                    temp += num.ToString();
                }
                // The result is always 128 uppercase characters; the strings are concatenated byte
                // by byte, so each step copies the text built so far.
                sign += temp;
            }
            return sign;
        }
        #endregion
    }
}
