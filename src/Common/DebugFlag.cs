namespace LandaTix.Code.Common
{
    /// <summary>
    /// 调试开关: off unless a developer turns them on (for example from the debugger).
    /// </summary>
    public static class DebugFlag
    {
        /// <summary>
        /// 每次轮询收到的消息都写到页面的控制台
        /// </summary>
        public static bool ShowMessageReceive = false;
    }
}
