using System;
using System.Text;

namespace LandaTix.Code.Common
{
    public static class EncryptHelper
    {
        /// <summary>
        /// The text that base64 data holds (UTF-8 unless an encoding is given); text that is not
        /// base64 comes back as it is.
        /// </summary>
        public static string DecodeBase64(Encoding encoding, string data)
        {
            try
            {
                return (encoding ?? Encoding.UTF8).GetString(Convert.FromBase64String(data));
            }
            catch (FormatException)
            {
                return data;
            }
        }
    }
}
