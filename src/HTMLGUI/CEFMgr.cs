using System;
using CefSharp;
using LandaTix.Code.Common;
using Newtonsoft.Json.Linq;

namespace LandaTix.Code.HTMLGUI
{
    /// <summary>
    /// 页面数据: transfer-out targets and customer information, fetched from the server.
    /// </summary>
    public static class CEFMgr
    {
        /// <summary>
        /// 获取转出会话对象: the list goes to the page's loadTransferOutObjects.
        /// </summary>
        public static void loadTransferOutObjects(string targetid)
        {
            HttpResult result = HttpModule.HttpPost_WithAuth(Config.ServerURL + "/chat/transferoutobjects", new { targetid = targetid });
            ChatAction.MainForm?.ExecuteJavascript(MessageJsHelper.CreateLoadTransferOutObjects(result.Html));
        }

        /// <summary>
        /// 客户信息储存
        /// </summary>
        public static void saveCustomerInfo(string json)
        {
            HttpResult result = HttpModule.HttpPost_WithAuth(Config.ServerURL + "/crm/savecustomer", JObject.Parse(json));
            if (!result.Html.Contains("\"code\":0")) LogHelper.Log("客户信息储存失败:" + result.Html);
        }

        /// <summary>
        /// 获取CRM客户信息: the server's reply through the callback.
        /// </summary>
        public static void getCRMInfo(IJavascriptCallback callback, string visitorid)
        {
            HttpResult result = HttpModule.HttpPost_WithAuth(Config.ServerURL + "/crm/getcustomer", new { visitorid = visitorid });
            callback.ExecuteAsync(result.Html);
        }
    }
}
