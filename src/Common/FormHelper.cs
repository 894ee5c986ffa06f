using System;
using System.Windows.Forms;

namespace LandaTix.Code.Common
{
    public static class FormHelper
    {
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
