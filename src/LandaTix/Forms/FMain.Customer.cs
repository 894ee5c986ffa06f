using System.Drawing;
using System.Windows.Forms;
using CefSharp.WinForms.Internals;

namespace LandaTix.Forms
{
    public partial class FMain
    {
        /// <summary>
        /// 打开提示窗口 (JS_GetToken): the message in a small window titled title, over the main
        /// window; type (error …) is kept as its tag.
        /// </summary>
        public void OpenChatWindow(string title, string message, string type)
        {
            this.InvokeOnUiThreadIfRequired(() =>
            {
                Form window = new Form { Text = title, Tag = type, Size = new Size(300, 150), StartPosition = FormStartPosition.CenterParent, ShowInTaskbar = false };
                window.Controls.Add(new Label { Text = message, Dock = DockStyle.Fill, Padding = new Padding(8) });
                window.Show(this);
            });
        }
    }
}
