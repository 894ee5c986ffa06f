using System;
using System.Windows.Forms;
using CefSharp.WinForms.Internals;

namespace LandaTix.Code.Common
{
    public static class ControlHelper
    {
        /// <summary>
        /// Runs the action on the control's UI thread unless the control is gone; a failure is
        /// logged.
        /// </summary>
        public static void SafeAction(this Control control, Action action)
        {
            if (control == null || control.IsDisposed)
                return;
            control.InvokeOnUiThreadIfRequired(() =>
            {
                try
                {
                    action();
                }
                catch (Exception ex)
                {
                    LogHelper.Log("SafeAction:" + ex.ToString());
                }
            });
        }

        /// <summary>
        /// 界面线程执行 (JSMain.WorkOrderExport.cs): as SafeAction.
        /// </summary>
        public static void UIThread(this Control control, Action action)
        {
            control.SafeAction(action);
        }
    }
}
