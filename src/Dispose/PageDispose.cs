using System;
using CefSharp;
using LandaTix.Code.Common;
using LandaTix.Code.HTMLGUI;
using Newtonsoft.Json.Linq;

namespace LandaTix.Code.Dispose
{
    /// <summary>
    /// 页面请求处理: posts the page's parameters to a server action and hands the reply back.
    /// </summary>
    public abstract class PageDispose
    {
        /// <summary>
        /// 提交: the reply text, or an empty one when the request fails.
        /// </summary>
        protected static string Post(string path, string param)
        {
            try
            {
                JToken data = string.IsNullOrWhiteSpace(param) ? null : JToken.Parse(param);
                return HttpModule.HttpPost_WithAuth(Config.ServerURL + path, data).Html;
            }
            catch (Exception ex)
            {
                LogHelper.Log("请求" + path + "失败:" + ex.ToString());
                return string.Empty;
            }
        }

        /// <summary>
        /// 提交并通知页面: the reply to the page's function of that name, miconn.callfun('name', reply)
        /// (null when the request fails).
        /// </summary>
        protected static void Notify(string name, string path, string param)
        {
            string html = Post(path, param);
            ChatAction.MainForm?.ExecuteJavascript("miconn.callfun('" + name + "'," + (string.IsNullOrEmpty(html) ? "null" : html) + ");");
        }

        /// <summary>
        /// 提交并回调页面
        /// </summary>
        protected static void Reply(string path, string param, IJavascriptCallback callback)
        {
            string html = Post(path, param);
            if (callback != null && callback.CanExecute)
            {
                callback.ExecuteAsync(html);
            }
        }
    }
}
