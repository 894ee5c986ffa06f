using System.Windows.Forms;
using CefSharp.WinForms;
using Mi.UI;

namespace LandaTix.Forms
{
    /// <summary>
    /// 功能页窗口: the server's function pages, in one browser (browserContainer).
    /// </summary>
    public class FWebView : UIForm
    {
        public ChromiumWebBrowser browserContainer;

        public FWebView()
        {
            this.ClientSize = new System.Drawing.Size(1024, 768);
            this.Text = LandaTix.Res.Editon.AppTitle;
            this.browserContainer = new ChromiumWebBrowser("about:blank") { Dock = DockStyle.Fill };
            this.Controls.Add(this.browserContainer);
            this.ShowShadow = true;
            this.ShowTitle = true;
            this.Style = UIStyle.Orange;
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // 关闭时隐藏, so the one window and its page are kept for the next link.
            if (e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
                this.Hide();
            }
            base.OnFormClosing(e);
        }
    }
}
