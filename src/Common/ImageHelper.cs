using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;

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

        /// <summary>
        /// 压缩到150K以下: a JPEG copy in the temp folder, its quality lowered step by step; the
        /// copy's path (the last one tried when none gets small enough).
        /// </summary>
        public static string CompressForSend(string file)
        {
            string target = Path.Combine(Path.GetTempPath(), Path.GetFileNameWithoutExtension(file) + "_send.jpg");
            ImageCodecInfo codec = ImageCodecInfo.GetImageEncoders().First(c => c.FormatID == ImageFormat.Jpeg.Guid);
            using (Image image = Image.FromFile(file))
            {
                for (long quality = 90; quality > 0; quality -= 20)
                {
                    EncoderParameters parameters = new EncoderParameters(1);
                    parameters.Param[0] = new EncoderParameter(Encoder.Quality, quality);
                    image.Save(target, codec, parameters);
                    if (new FileInfo(target).Length <= 150000)
                        break;
                }
            }
            return target;
        }
    }
}
