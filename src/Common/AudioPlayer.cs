using System;
using System.IO;
using System.Media;
using LandaTix.Code.Enums;

namespace LandaTix.Code.Common
{
    /// <summary>
    /// 提示音: plays the wav that the local settings choose for each kind of reminder
    /// (Config.GetSoundFile), when that kind's sound is switched on. Returns at once; a missing
    /// file or sound device is logged.
    /// </summary>
    public static class AudioPlayer
    {
        //新对话
        public static void PlayPhoneComing()
        {
            Play(EnumRemindKind.NewChat, "newchatsound");
        }

        //对话、排队提醒
        public static void PlayWaitMessage()
        {
            Play(EnumRemindKind.NewWait, "newwaitsound");
        }

        //新消息
        public static void PlayNewMessage()
        {
            Play(EnumRemindKind.NewMsg, "newmsgsound");
        }

        private static void Play(EnumRemindKind kind, string setting)
        {
            try
            {
                if (Config.GetLocalSettingValue<int>(setting) != 1) return;
                string file = Config.GetSoundFile(kind);
                if (string.IsNullOrEmpty(file) || !File.Exists(file))
                {
                    LogHelper.Log("AudioPlayer.Play: 未找到声音文件 " + file);
                    return;
                }
                new SoundPlayer(file).Play();
            }
            catch (Exception ex)
            {
                LogHelper.Log("AudioPlayer.Play:" + ex.ToString());
            }
        }
    }
}
