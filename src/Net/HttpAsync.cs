using System;
using System.Threading.Tasks;
using LandaTix.Code.Common;

namespace LandaTix.Code.Net
{
    /// <summary>
    /// 异步请求: a request's work queued off the caller's thread, its error logged.
    /// </summary>
    public static class HttpAsync
    {
        public static void AppendAction(Action action)
        {
            Task.Run(() =>
            {
                try
                {
                    action();
                }
                catch (Exception ex)
                {
                    LogHelper.Log("HttpAsync.AppendAction:" + ex.ToString());
                }
            });
        }
    }
}
