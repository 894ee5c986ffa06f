using LandaTix.Code.Common;

namespace LandaTix.Code.Helpers
{
    /// <summary>
    /// 公共方法
    /// </summary>
    public static class CommonClass
    {
        /// <summary>
        /// 写日志: into the program's log, as LogHelper.Log.
        /// </summary>
        public static void Log(string text)
        {
            LogHelper.Log(text);
        }
    }
}
