using System;
using System.Collections.Generic;
using CefSharp;
using CefSharp.WinForms.Internals;
using LandaTix.Code.Common;
using LandaTix.Code.Enums;
using LandaTix.Code.Models;
using LandaTix.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LandaTix.Code.JSObjects.Main
{
    public partial class JSMain
    {
        /// <summary>
        /// 登录过期时的页面脚本 (JSMain.ChooseFilePost.cs)
        /// </summary>
        private const string String42 = "CC.pushLoginException({\"exception\":\"登录已过期，请重新登录\"})";

        /// <summary>
        /// 显示初始化配置: the page gets the init data and the workspace starts, as InitSystem does;
        /// a failure is told to the page.
        /// </summary>
        private void ShowInitConfig(EnumErrorCode code, JObject data, List<string> chatset, List<string> recentchatset, long maxcseqid, long maxjseqid, long maxnseqid)
        {
            if (code == EnumErrorCode.success && data != null)
            {
                this.parentForm.ExecuteJavascript(MessageJsHelper.CreateInitSystem(JsonConvert.SerializeObject(data)));
                this.parentForm.SystemStart(chatset, recentchatset, maxcseqid, maxjseqid, maxnseqid);
            }
            else
            {
                this.NotifyInitError();
            }
        }

        /// <summary>
        /// 显示最近列表: the server's list goes to the page.
        /// </summary>
        private void ShowRecentItems(EnumErrorCode code, JObject jData)
        {
            JToken list = code == EnumErrorCode.success && jData != null ? jData["data"] : new JArray();
            this.parentForm.ExecuteJavascript("miconn.callfun('showRecentItems'," + JsonConvert.SerializeObject(list ?? new JArray(), Formatting.None) + ")");
        }

        /// <summary>
        /// 角色权限: the names of the operator permissions that are set.
        /// </summary>
        private static JArray GetRolePermission(long value)
        {
            return new JArray(PermissionHelper.GetOperatorPermissionString(value).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries));
        }

        /// <summary>
        /// 企业权限: the names of the account permissions that are set.
        /// </summary>
        private static JArray AccountPermissionItemToStrList(long value)
        {
            return new JArray(PermissionHelper.GetAccountPermissionString(value).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries));
        }

        /// <summary>
        /// 客户端配置已加载: runs the given page script.
        /// </summary>
        private static void RunScript(FMain form, string script)
        {
            form.ExecuteJavascript(script);
        }

        /// <summary>
        /// 更新访客: the cached session of the visitor goes to the page again.
        /// </summary>
        private void UpdateVisitorItem(string visitorid)
        {
            SessionItem item = SessionCacheManager.GetSessionItem(visitorid);
            if (item != null)
                this.parentForm.ExecuteJavascript(MessageJsHelper.CreateUpdateSessionItem(JsonConvert.SerializeObject(item)));
        }

        /// <summary>
        /// 访客列表请求的状态: the reply's code and data, handed to the page on the UI thread.
        /// </summary>
        private sealed class VisitorListState
        {
            public JSMain owner;
            public JObject data;
            public EnumErrorCode code;

            internal void Deliver()
            {
                owner.parentForm.ExecuteJavascript("miconn.callfun('loadVisitorList'," + JsonConvert.SerializeObject(new { code = (int)code, data = data }, Formatting.None) + ")");
            }
        }

        /// <summary>
        /// 请求参数: one named value as the request body.
        /// </summary>
        private sealed class SystemParameterName<T>
        {
            public T name;

            public SystemParameterName(T name)
            {
                this.name = name;
            }
        }

        /// <summary>
        /// 请求上下文: the bridge and the page's callback that PendingReply delivers to.
        /// </summary>
        private sealed class PendingRequest
        {
            public JSMain owner;
            public IJavascriptCallback callback;
        }
    }
}
