using System;
using System.Drawing;
using System.IO;

namespace LandaTix.Code.Common
{
    public static class CImageLibrary
    {
        /// <summary>
        /// An image from base64 data, with or without a "data:image/...;base64," prefix.
        /// </summary>
        public static Image FromBase64(string data)
        {
            int comma = data.IndexOf(',');
            if (data.StartsWith("data:") && comma > 0)
                data = data.Substring(comma + 1);
            return Image.FromStream(new MemoryStream(Convert.FromBase64String(data)));
        }
    }
}
