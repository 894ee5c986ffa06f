using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace LandaTix.Code.Common
{
    /// <summary>
    /// 图片处理
    /// </summary>
    public class ImageHandle
    {
        /// <summary>
        /// 裁剪后的文件
        /// </summary>
        public string FileName { get; private set; }

        /// <summary>
        /// 裁剪: a JPEG copy of the image in the temp folder, scaled down until it is no larger
        /// than Config.Pic_Normal_Size_Max; null when the file is not an image.
        /// </summary>
        public static ImageHandle Cut(string file)
        {
            try
            {
                using (Image image = Image.FromFile(file))
                {
                    string target = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".jpg");
                    double scale = Math.Min(1.0, Math.Sqrt((double)Config.Pic_Normal_Size_Max / new FileInfo(file).Length));
                    do
                    {
                        using (Bitmap bmp = new Bitmap(image, Math.Max(1, (int)(image.Width * scale)), Math.Max(1, (int)(image.Height * scale))))
                        {
                            bmp.Save(target, ImageFormat.Jpeg);
                        }
                        scale *= 0.8;
                    }
                    while (new FileInfo(target).Length > Config.Pic_Normal_Size_Max);
                    return new ImageHandle { FileName = target };
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("ImageHandle.Cut:" + ex.ToString());
                return null;
            }
        }
    }
}
