using System;
using CefSharp;
using LandaTix.Code;
using LandaTix.Code.Common;

namespace LandaTix.SDK
{
    /// <summary>
    /// 云端设置接口: routing (distribution), session rules, auto-reply templates and CRM tags at the
    /// server. Each call makes its request at once and hands the reply's text to the callback before
    /// it returns, as the settings bridge reads it.
    /// </summary>
    public static class MiCloudAPI
    {
        public static void QueryRoundRecord(Action<string> callback) { callback(ServiceApi.Post("distribution", "list")); }

        public static void UpdateRoundRecords(string json, Action<string> callback) { callback(ServiceApi.Post("distribution", "sort", json)); }

        public static void DistributionUpdateDelayRules(string json, string sender, Action<string> callback) { callback(ServiceApi.Post("delayrule", "save", json)); }

        public static void GetSessionRules(Action<string> callback) { callback(ServiceApi.Post("sessionrule", "get")); }

        public static void SaveSessionRules(string jsarray, Action<string> callback) { callback(ServiceApi.Post("sessionrule", "save", jsarray)); }

        public static void AutoReplyInit(Action<string> callback) { callback(ServiceApi.Post("autoreply", "list")); }

        public static void GetAutoReplyTemplates(int accessway, string op, Action<string> callback) { callback(ServiceApi.Post("autoreply" + accessway, "get")); }

        public static void SaveAutoReplyTemplates(string jsarray, int accessway, string op, Action<string> callback) { callback(ServiceApi.Post("autoreply" + accessway, "save", jsarray)); }

        public static void CrmAddTagGroup(string param, Action<string> callback) { callback(ServiceApi.Post("crmtaggroup", "add", param)); }

        public static void CrmUpdateTagGroup(string param, Action<string> callback) { callback(ServiceApi.Post("crmtaggroup", "edit", param)); }

        public static void CrmDelTagGroups(string param, Action<string> callback) { callback(ServiceApi.Post("crmtaggroup", "delete", param)); }

        public static void CrmAddTag(string param, Action<string> callback) { callback(ServiceApi.Post("crmtag", "add", param)); }

        public static void CrmUpdateTag(string param, Action<string> callback) { callback(ServiceApi.Post("crmtag", "edit", param)); }

        public static void CrmDelTags(string param, Action<string> callback) { callback(ServiceApi.Post("crmtag", "delete", param)); }

        public static void CrmBatchUpdateSort(string param, Action<string> callback) { callback(ServiceApi.Post("crmtag", "sort", param)); }
    }

    /// <summary>
    /// 回复文本: the error reply the page gets offline, the server's reply as the page reads it.
    /// </summary>
    public static class XUtility
    {
        public static string GetErrorResult() { return "{\"code\":" + (int)LandaTix.Code.Enums.EnumErrorCode.error + ",\"message\":\"" + LandaTix.Res.Setting.String1 + "\"}"; }

        public static string GetResultString(string json) { return string.IsNullOrEmpty(json) ? GetErrorResult() : json; }
    }

    /// <summary>
    /// 主程序状态: connected while the operator's login holds a session.
    /// </summary>
    public static class XMain
    {
        public static bool IsConnectToServer() { return !string.IsNullOrEmpty(Config.SID); }
    }

    public static class JavascriptCallbackExtensions
    {
        /// <summary>
        /// 回调页面: the reply text to the page's callback, which is then released.
        /// </summary>
        public static void ExecuteJsCallback(this IJavascriptCallback callback, string msg)
        {
            callback.ExecuteAsync(msg);
            callback.Dispose();
        }
    }
}
