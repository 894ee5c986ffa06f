using System.Windows.Forms;
using LandaTix.Code.Controls;

namespace LandaTix.Code.UIHelpers
{
    /// <summary>
    /// 对话框结果 (SFD.Result).
    /// </summary>
    public enum Operation
    {
        OK = 1,
        Cancel = 2
    }

    /// <summary>
    /// 界面公共方法: the save dialog and the message boxes of the work-order export (JSMain.WorkOrderExport.cs).
    /// </summary>
    public static class CommonLib
    {
        public static void ShowForm(SFD form, IWin32Window owner)
        {
            form.ShowDialog(owner);
        }

        public static DialogResult ShowWarningMsg(string title, string message, bool topMost)
        {
            return MessageBox.Show(message, title, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        public static DialogResult ShowConfirmMsg(string title, string message, bool topMost)
        {
            return MessageBox.Show(message, title, MessageBoxButtons.OKCancel, MessageBoxIcon.Question);
        }
    }
}
