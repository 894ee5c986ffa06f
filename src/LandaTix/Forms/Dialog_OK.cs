using System.Windows.Forms;

namespace LandaTix.Forms
{
    /// <summary>
    /// 错误提示框: the message with one OK button, modal on the calling thread.
    /// </summary>
    public class Dialog_OK
    {
        private readonly string message;

        public Dialog_OK(string message)
        {
            this.message = message;
        }

        public DialogResult ShowDialog()
        {
            return MessageBox.Show(message, Res.Public.String1, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }
}
