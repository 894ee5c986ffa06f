using System.Drawing;
using System.IO;

namespace LandaTix.Code.Common
{
    public static class ImageHelper
    {
        /// <summary>
        /// 下载网络图片: null when the download or the decoding fails.
        /// </summary>
        /// <summary>
        /// 生成缩略图 (at most width x height)
        /// </summary>
        public static bool makeThumbnail(string file, string thumbFile, int width, int height)
        {
            return CImageLibrary.GetThumbnail(file, thumbFile, width, height);
        }

        public static Image GetImageFromUrl(string url)
        {
            byte[] data = DownLoadFile.DownloadFile(url);
            if (data == null || data.Length == 0)
                return null;
            try
            {
                using (MemoryStream ms = new MemoryStream(data))
                {
                    return new Bitmap(Image.FromStream(ms));
                }
            }
            catch (System.Exception ex)
            {
                LogHelper.Log("GetImageFromUrl:" + url + " " + ex.ToString());
                return null;
            }
        }
    }
}
