using System;
using System.IO;
using System.Media;
using LandaTix.Code.Common;

namespace Mi.Media
{
    /// <summary>
    /// 声音播放
    /// </summary>
    public static class SoundManager
    {
        /// <summary>
        /// 播放 wav 文件; a missing file or no sound device only logged.
        /// </summary>
        public static void Play(string file)
        {
            try
            {
                if (File.Exists(file))
                {
                    using (SoundPlayer player = new SoundPlayer(file))
                    {
                        player.Play();
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("播放声音失败:" + ex.Message);
            }
        }
    }
}
