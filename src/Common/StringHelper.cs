using System;
using System.IO;
using System.Text.RegularExpressions;

namespace LandaTix.Code.Common
{
    public static class StringHelper
    {
        /// <summary>
        /// A new unique id: a fresh GUID read as a positive 64-bit number, in decimal.
        /// </summary>
        public static string GetGuidLongString()
        {
            return (BitConverter.ToInt64(Guid.NewGuid().ToByteArray(), 0) & long.MaxValue).ToString();
        }

        public static bool IsNullOrWhiteSpace(this string value)
        {
            return string.IsNullOrWhiteSpace(value);
        }

        public static bool IsEmpty(this string value)
        {
            return string.IsNullOrEmpty(value);
        }

        public static bool IsNotEmpty(this string value)
        {
            return !string.IsNullOrEmpty(value);
        }

        /// <summary>
        /// 按编号取资源字符串: a hidden string, not decoded; every number reads as empty.
        /// </summary>
        public static string GetResourcesString(int id)
        {
            return string.Empty;
        }

        /// <summary>
        /// HTML to plain text: tags dropped, entities decoded.
        /// </summary>
        public static string HtmlToTxt(string html)
        {
            if (string.IsNullOrEmpty(html))
                return string.Empty;
            string text = Regex.Replace(html, @"<br\s*/?>", "\n", RegexOptions.IgnoreCase);
            text = Regex.Replace(text, "<[^>]*>", string.Empty);
            return System.Net.WebUtility.HtmlDecode(text);
        }

        /// <summary>
        /// A stream's bytes as base64 text.
        /// </summary>
        public static string ConvertStreamToString(Stream stream)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                stream.CopyTo(ms);
                return Convert.ToBase64String(ms.ToArray());
            }
        }
    }
}
