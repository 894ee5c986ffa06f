using System;

namespace LandaTix.Code.Common
{
    /// <summary>
    /// Runs a piece of background work so that its failure is logged rather than thrown.
    /// </summary>
    public static class Invoker
    {
        public static void Exec(Action action)
        {
            try
            {
                action();
            }
            catch (Exception ex)
            {
                LogHelper.Log("Invoker.Exec:" + ex.ToString());
            }
        }
    }
}
