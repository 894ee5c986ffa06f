using System.Windows.Forms;
using MiUI;

namespace Mi.UI.Controls
{
    /// <summary>
    /// 提示 (alert and message box) over the window; it does not hold the caller.
    /// </summary>
    public static class XtraAlert
    {
        public static void OnShow(Form owner, string text, string title, string browserPath, string link = "")
        {
            AMessageBox.Show(title, text, owner);
        }
    }

    public static class XtraMessageBox
    {
        public static void Show(string text)
        {
            AMessageBox.Show(text);
        }
    }
}

namespace Mi.UI.Utils
{
    /// <summary>
    /// 调试输出: written to the log with its level.
    /// </summary>
    public static class XDebug
    {
        public static void WriteLine(AppDebug.DebugLevel level, string text)
        {
            LandaTix.Code.Common.LogHelper.Log("XDebug." + level, text);
        }
    }

    public static class AppDebug
    {
        public enum DebugLevel
        {
            Notify,
            Warning
        }
    }
}

namespace Mi.UI.Utils
{
    public static class BrowserLoadingExtensions
    {
        /// <summary>
        /// 页面加载遮罩: asks the page to show its loading block with the text.
        /// </summary>
        public static System.Threading.Tasks.Task<CefSharp.JavascriptResponse> LoadingBlock(this CefSharp.WinForms.ChromiumWebBrowser browser, string text)
        {
            return CefSharp.WebBrowserExtensions.EvaluateScriptAsync(browser, "typeof(loadingBlock) != 'undefined' && loadingBlock(" + Newtonsoft.Json.JsonConvert.SerializeObject(text) + ")");
        }
    }
}
