using System.Windows.Forms;

namespace LandaTix.Forms
{
    /// <summary>
    /// 提示框: the message with one OK button, modal over the owner.
    /// </summary>
    public static class MsgBox
    {
        public static DialogResult Warning(IWin32Window owner, string message)
        {
            return MessageBox.Show(owner, message, Res.Public.String1, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }
    }
}
