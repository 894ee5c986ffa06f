using System.Windows.Forms;
using LandaTix.Code.Common;

namespace LandaTix.Forms
{
    /// <summary>
    /// 系统提示: tells the operator about an error (and logs it).
    /// </summary>
    public static class Announcement
    {
        public static void ShowError(string message)
        {
            LogHelper.Log(message);
            MessageBox.Show(message, Res.Editon.AppTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }
}
