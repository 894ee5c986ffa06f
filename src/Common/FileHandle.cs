using System.IO;

namespace LandaTix.Code.Common
{
    /// <summary>
    /// 文件处理
    /// </summary>
    public static class FileHandle
    {
        /// <summary>
        /// 创建文件夹: true when the folder exists afterwards.
        /// </summary>
        public static bool CreateDirectory(string path)
        {
            if (!Directory.Exists(path))
                Directory.CreateDirectory(path);
            return Directory.Exists(path);
        }
    }
}
