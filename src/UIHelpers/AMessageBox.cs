/*
 * A modeless message window with a read-only multiline text area and an OK button that closes it.
 * The static Show overloads build one and show it over an optional owner; the one-text overloads
 * use that string as both title and text.
 */
using System.Drawing;
using System.Windows.Forms;

namespace MiUI
{
    /// <summary>
    /// 提示框: a small box over its owner with a title and text; it does not hold the caller.
    /// </summary>
    public class AMessageBox : Form
    {
        private AMessageBox(string title, string text)
        {
            this.Text = title;
            this.ClientSize = new Size(360, 160);
            this.StartPosition = FormStartPosition.CenterParent;
            TextBox body = new TextBox { Text = text ?? "", Multiline = true, ReadOnly = true, Dock = DockStyle.Fill };
            Button ok = new Button { Text = "确定", Dock = DockStyle.Bottom, DialogResult = DialogResult.OK };
            ok.Click += (s, e) => this.Close();
            this.Controls.Add(body);
            this.Controls.Add(ok);
        }

        public static void Show(string text)
        {
            Show(text, text, null);
        }

        public static void Show(string title, Form owner)
        {
            Show(title, title, owner);
        }

        public static void Show(string title, string text, Form owner)
        {
            // Off the owner's UI thread, the window is created through BeginInvoke so it belongs
            // to that thread. The caller never waits for it.
            MethodInvoker show = () => new AMessageBox(title, text).Show(owner);
            if (owner != null && owner.InvokeRequired)
                owner.BeginInvoke(show);
            else
                show();
        }
    }
}
