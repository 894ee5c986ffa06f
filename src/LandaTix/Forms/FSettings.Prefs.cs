using CefSharp.WinForms;

namespace LandaTix.Forms
{
    public partial class FSettings
    {
        /// <summary>
        /// 设置页面的浏览器
        /// </summary>
        internal ChromiumWebBrowser browser { get { return webBrowser; } }
    }
}
