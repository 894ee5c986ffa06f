using CefSharp;

namespace LandaTix.Code.JSObjects.Main
{
    public partial class JSMain
    {
        // 页面最近一次调用的参数和回调 (JSMain.MessageCrmHistory.cs keeps them here).
        private string json;
        private string param;
        private IJavascriptCallback javascriptCallback;
        private IJavascriptCallback jscb;

        /// <summary>
        /// 页面回调: also the callback of the history request just started
        /// (ClientConfiguration answers through it).
        /// </summary>
        private IJavascriptCallback callback
        {
            get { return ClientConfiguration.Instance.Callback; }
            set { ClientConfiguration.Instance.Callback = value; }
        }
    }
}
