using System;
using System.Threading;

namespace LandaTix.Code.Common
{
    /// <summary>
    /// 后台线程: the action runs on a background thread, the call returns at once.
    /// </summary>
    public static class FThreadObj
    {
        public static void Start(Action act)
        {
            Thread t = new Thread(() =>
            {
                try
                {
                    act();
                }
                catch (Exception ex)
                {
                    LogHelper.Log("FThreadObj.Start:" + ex.ToString());
                }
            });
            t.IsBackground = true;
            t.Start();
        }
    }
}
