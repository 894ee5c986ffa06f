using System;
using System.Diagnostics;

namespace LandaTix.Code.Common
{
    /// <summary>
    /// 视频缩略: a 100-pixel-wide copy of the video, made by ffmpeg (where it is not installed, logged).
    /// </summary>
    public static class MP4Helper
    {
        public static bool makeThumbnail(string file, string thumbFile)
        {
            try
            {
                using (Process p = Process.Start(new ProcessStartInfo("ffmpeg", "-y -loglevel error -i \"" + file + "\" -vf scale=100:-2 \"" + thumbFile + "\"") { UseShellExecute = false, CreateNoWindow = true }))
                {
                    p.WaitForExit();
                    return p.ExitCode == 0;
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("MP4Helper.makeThumbnail:" + ex.ToString());
                return false;
            }
        }
    }
}
