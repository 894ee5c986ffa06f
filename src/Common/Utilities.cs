/*
 * Static helpers the page layer calls: the version from Config, a fixed client type, logging
 * through LogHelper, a file filter from resources and an image's pixel size.
 */
using System.Drawing;

namespace LandaTix.Code.Common
{
    /// <summary>
    /// 工具方法 (JSMain.InitConfig.cs): version, client type, log line, image filter and size.
    /// </summary>
    public static class Utilities
    {
        public static string GetVersion()
        {
            return Config.AppVersion;
        }

        public static string GetClientType()
        {
            return "windows";
        }

        public static void WriteLine(string text)
        {
            LogHelper.Log(text);
        }

        public static string GetImageFilter()
        {
            return Res.Public.String51;
        }

        public static Size GetImageSize(string file)
        {
            // The using disposes the image once its size is read, so the file is not left open.
            using (Image img = Image.FromFile(file))
            {
                return img.Size;
            }
        }
    }
}
