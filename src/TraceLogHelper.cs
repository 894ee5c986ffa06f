using LandaTix.Code.Common;

namespace LandaTix.Code
{
    /// <summary>
    /// 跟踪日志: written to the log file as LogHelper.Log writes it.
    /// </summary>
    public static class TraceLogHelper
    {
        public static void WriteLog(string message)
        {
            LogHelper.Log(message);
        }
    }
}
