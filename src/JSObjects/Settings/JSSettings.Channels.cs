using System;
using LandaTix.Code.Common;

namespace LandaTix.Code.JSObjects.Settings
{
    /// <summary>
    /// What the channel pieces (official accounts, mini-programs, Douyin, Weibo, WeCom, WeChat
    /// customer service) call on the bridge itself.
    /// </summary>
    public partial class JSSettings
    {
        // 设置窗口 (Control.Invoke runs on its UI thread)
        private System.Windows.Forms.Control Control
        {
            get { return parentForm; }
        }

        private void Log(string text)
        {
            LogHelper.Log(text);
        }

        private void OpenBrowser(string url)
        {
            CheckData.OpenBrowser(url);
        }

        private void CallJS(string script)
        {
            parentForm.ExecuteJavascript(script);
        }
    }
}
