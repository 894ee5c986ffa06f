using System;
using System.Threading;

namespace LandaTix.Code.Common
{
    /// <summary>
    /// 后台线程: the work runs on a pool thread (its argument is the pool's state), the call returns at once.
    /// </summary>
    public static class ThreadHelper
    {
        public static void ExcuteWork(Action<object> work)
        {
            ThreadPool.QueueUserWorkItem(w =>
            {
                try
                {
                    work(w);
                }
                catch (Exception ex)
                {
                    LogHelper.Log("ThreadHelper.ExcuteWork:" + ex.ToString());
                }
            });
        }
    }
}
