using System;
using System.Windows.Forms;
using CefSharp.WinForms.Internals;

namespace LandaTix.Code.Common
{
    public static class FormHelper
    {
        /// <summary>
        /// Runs the page's request; what it throws is logged.
        /// </summary>
        public static void MsgBoxInvork(Action action)
        {
            try
            {
                action();
            }
            catch (Exception ex)
            {
                LogHelper.Log("FormHelper.MsgBoxInvork", ex.ToString());
            }
        }

        /// <summary>
        /// Runs the action on the control's UI thread.
        /// </summary>
        public static void Invork(Control control, Action action)
        {
            control.InvokeOnUiThreadIfRequired(action);
        }

        /// <summary>
        /// Shows the program's form of that name (LandaTix.Forms.name), the open one if there is
        /// one; an unknown name is logged.
        /// </summary>
        public static void OpenForm(string name)
        {
            try
            {
                Form form = Application.OpenForms[name];
                if (form == null)
                {
                    Type type = typeof(FormHelper).Assembly.GetType("LandaTix.Forms." + name);
                    if (type == null || !typeof(Form).IsAssignableFrom(type))
                    {
                        LogHelper.Log("FormHelper.OpenForm: 未找到窗体 " + name);
                        return;
                    }
                    form = (Form)Activator.CreateInstance(type);
                }
                form.Show();
                form.Activate();
            }
            catch (Exception ex)
            {
                LogHelper.Log("FormHelper.OpenForm:" + ex.ToString());
            }
        }
    }
}
