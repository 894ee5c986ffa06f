using System.Collections.Generic;

namespace LandaTix.Code.HTMLGUI
{
    /// <summary>
    /// 支持的文件类型
    /// </summary>
    public static class SupportFileProvider
    {
        /// <summary>
        /// 视频文件扩展名（小写）
        /// </summary>
        public static readonly List<string> SupportVideoFiles = new List<string> { ".mp4", ".avi", ".mov", ".wmv", ".mkv", ".flv", ".3gp" };
    }
}
