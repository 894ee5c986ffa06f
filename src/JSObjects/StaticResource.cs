using System;
using System.IO;
using LandaTix.Code.Common;

namespace LandaTix.Code.JSObjects
{
    public static class StaticResource
    {
        /// <summary>
        /// 更换提示音: the bytes of the named file in the sound folder, null when it cannot be read.
        /// </summary>
        public static byte[] changeSoundFile(string name)
        {
            try
            {
                string path = Path.Combine(Config.SoundDir, name);
                return File.Exists(path) ? File.ReadAllBytes(path) : null;
            }
            catch (Exception ex)
            {
                LogHelper.Log("changeSoundFile:" + name + " " + ex.ToString());
                return null;
            }
        }
    }
}
