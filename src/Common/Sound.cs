using System;
using System.IO;
using System.Media;

namespace LandaTix.Code.Common
{
    /// <summary>
    /// Plays the program's prompt sounds (wav files in the sound folder beside the program).
    /// </summary>
    public static class Sound
    {
        public enum AudioFile
        {
            dldrsg,
        }

        /// <summary>
        /// Starts the sound and returns at once; a missing file or sound device is logged.
        /// </summary>
        public static void PlayAudio(AudioFile file)
        {
            try
            {
                string path = Path.Combine(Config.SoundDir, file.ToString() + ".wav");
                if (!File.Exists(path))
                {
                    LogHelper.Log("Sound.PlayAudio: 未找到声音文件 " + path);
                    return;
                }
                new SoundPlayer(path).Play();
            }
            catch (Exception ex)
            {
                LogHelper.Log("Sound.PlayAudio:" + ex.ToString());
            }
        }
    }
}
