/*
 * Plays a notification sound from either an existing path or a name under Config.SoundDir, and
 * logs any failure instead of throwing.
 */
using System;
using System.IO;
using System.Media;

namespace LandaTix.Code.Common
{
    public static class MiHelper
    {
        /// <summary>
        /// 播放提示音: a file name is looked up in the sound folder.
        /// </summary>
        public static void PlaySound(string file)
        {
            try
            {
                // The argument is tried as a path first; a null name resolves to the sound folder
                // itself, which then fails to load and is logged.
                string path = File.Exists(file) ? file : Path.Combine(Config.SoundDir, file ?? string.Empty);
                using (SoundPlayer player = new SoundPlayer(path))
                {
                    player.Load();
                    player.Play();
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("PlaySound:" + file + " " + ex.ToString());
            }
        }
    }
}
