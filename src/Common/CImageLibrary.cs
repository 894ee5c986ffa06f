/*
 * Converts images between files, PNG base64 text and JPEG files, including thumbnails that keep
 * proportions, quality-set compression and plain format changes. The file-writing methods log
 * failures and return false. The base64 and size methods let exceptions through.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;

namespace LandaTix.Code.Common
{
    public static class CImageLibrary
    {
        /// <summary>
        /// 图片转为 base64 (PNG)
        /// </summary>
        public static string ToBase64(Image image)
        {
            using (var ms = new System.IO.MemoryStream())
            {
                // The output is always PNG, whatever the source format, and has no data: prefix.
                image.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
                return Convert.ToBase64String(ms.ToArray());
            }
        }

        /// <summary>
        /// 图片文件转为 base64 (PNG)
        /// </summary>
        public static string ToBase64(string file)
        {
            // Disposing the image releases the lock that Image.FromFile keeps on the file.
            using (Image image = Image.FromFile(file))
                return ToBase64(image);
        }

        /// <summary>
        /// An image from base64 data, with or without a "data:image/...;base64," prefix.
        /// </summary>
        public static Image FromBase64(string data)
        {
            int comma = data.IndexOf(',');
            // Only a string starting with "data:" is cut, so "data:image/png;base64,iVBOR" keeps
            // "iVBOR". Bad base64 throws FormatException.
            if (data.StartsWith("data:") && comma > 0)
                data = data.Substring(comma + 1);
            // The stream is left open because Image.FromStream needs it for the life of the image.
            return Image.FromStream(new MemoryStream(Convert.FromBase64String(data)));
        }

        /// <summary>
        /// 另存为JPG (bmp/gif)
        /// </summary>
        public static bool SaveBmpToJpg(string file, string jpgFile)
        {
            try
            {
                using (Image img = Image.FromFile(file))
                    img.Save(jpgFile, ImageFormat.Jpeg);
                return true;
            }
            catch (Exception ex)
            {
                LogHelper.Log("SaveBmpToJpg:" + ex.ToString());
                return false;
            }
        }

        /// <summary>
        /// 图片尺寸
        /// </summary>
        public static Size GetImageSize(string file)
        {
            using (Image img = Image.FromFile(file))
                return img.Size;
        }

        /// <summary>
        /// 缩略图: kept within maxWidth x maxHeight, the proportions kept
        /// </summary>
        public static bool GetThumbnail(string file, string thumbFile, int maxWidth, int maxHeight)
        {
            try
            {
                using (Image img = Image.FromFile(file))
                {
                    // Taking min(1, ...) means the image is never enlarged. For example, 1600x1200
                    // into 400x400 gives a scale of 0.25 and a size of 400x300, while an image
                    // already within the box keeps its size.
                    double scale = Math.Min(1.0, Math.Min((double)maxWidth / img.Width, (double)maxHeight / img.Height));
                    // Math.Max keeps each side at least 1 pixel. For example, 5000x10 into 100x100
                    // scales by 0.02 to 100x0.2, which is stored as 100x1. The thumbnail is JPEG
                    // whatever thumbFile's extension.
                    using (Bitmap bmp = new Bitmap(img, Math.Max(1, (int)(img.Width * scale)), Math.Max(1, (int)(img.Height * scale))))
                        bmp.Save(thumbFile, ImageFormat.Jpeg);
                }
                return true;
            }
            catch (Exception ex)
            {
                LogHelper.Log("GetThumbnail:" + ex.ToString());
                return false;
            }
        }

        /// <summary>
        /// 压缩图片: saved as JPG at the quality given (0-100)
        /// </summary>
        public static bool Compress(string file, string compressFile, long quality)
        {
            try
            {
                using (Image img = Image.FromFile(file))
                {
                    // First throws if no JPEG encoder is installed, and the catch turns that into
                    // false.
                    ImageCodecInfo jpg = ImageCodecInfo.GetImageEncoders().First(c => c.FormatID == ImageFormat.Jpeg.Guid);
                    EncoderParameters ps = new EncoderParameters(1);
                    // quality is a long to match the EncoderParameter overload that the JPEG
                    // quality setting takes.
                    ps.Param[0] = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, quality);
                    img.Save(compressFile, jpg, ps);
                }
                return true;
            }
            catch (Exception ex)
            {
                LogHelper.Log("Compress:" + ex.ToString());
                return false;
            }
        }
    }
}
