using System;
using System.Data;
using LandaTix.Code.Common;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LandaTix.Code.JSObjects.Settings
{
    public partial class JSSettings
    {
        // 快捷回复导出的页签: 0 个人, 1 公司
        private int tab;

        /// <summary>
        /// 调用页面函数: the page's function with the page's data; a script that ends in "()" gets the data
        /// as its argument, a bare function name is called with it.
        /// </summary>
        private void IFrameEvaluate(string script, string param)
        {
            if (string.IsNullOrEmpty(script))
                return;
            string arg = string.IsNullOrEmpty(param) ? string.Empty : param;
            if (script.EndsWith("()"))
                script = script.Substring(0, script.Length - 1) + arg + ")";
            else if (script.IndexOf('(') < 0)
                script = script + "(" + arg + ")";
            parentForm.ExecuteJavascript(script + ";");
        }

        /// <summary>
        /// 抛到UI线程: the action queued on the settings window's thread, its error logged.
        /// </summary>
        private void DispatchUI(Action act)
        {
            parentForm.BeginInvoke(new Action(() =>
            {
                try
                {
                    act();
                }
                catch (Exception ex)
                {
                    LogHelper.Log("JSSettings.DispatchUI:" + ex.ToString());
                }
            }));
        }

        /// <summary>
        /// 设置值: the page's true/false as the "1"/"0" the settings keep; other values as they are.
        /// </summary>
        private static string ConvertSettingValue(string value)
        {
            if (string.Equals(value, "true", StringComparison.OrdinalIgnoreCase)) return "1";
            if (string.Equals(value, "false", StringComparison.OrdinalIgnoreCase)) return "0";
            return value;
        }

        /// <summary>
        /// 导入快捷回复 (ReplyImportScope.ImportReply): what the import reads and whom it tells.
        /// </summary>
        private sealed partial class ReplyImportScope
        {
            internal string filename;
            internal int isource;
            internal int imode;
            internal int kind;
            internal ImportOuter outer;

            /// <summary>导入的列名与接口</summary>
            private static class Res
            {
                internal const string CD_sName = "sName", CD_nKey = "nKey", CD_sKey = "sKey";
                internal const string CI_sNick = "sNick", CI_sHot = "sHot", CI_sContent = "sContent", CI_nHot = "nHot", CI_nType = "nType";
                internal const string RC_nType = "nType", RC_sContent = "sContent", CQ_nHot = "nHot", CQ_nType = "sKey = ", CQ_sName = "sName";
                internal const string C_sNick = "分组", C_sNickXls = "分组名称", C_sQuickCmd = "快捷键", C_sContent = "内容";
                internal const string SH_REPLAYCONTENT = "快捷回复", REPLY_COMMON = "常用";
                internal const string KEY_ITEM = "item", KEY_TYPE = "type", POSTFIX_LIST = "list", CS_nImport = "import", CS_nConfirm = "confirm", CS_nErr = "code";
                internal const string ConfigJsonSName = "/FastReply/ImportFastReplyItems", LOG_IMPORT_REPLY = "导入快捷回复失败：";
            }
        }

        /// <summary>导入的发起方: the settings bridge and the page's messages.</summary>
        private sealed class ImportOuter
        {
            internal JSSettings owner;

            private void Tip(string message) { owner.parentForm.ExecuteJavascript("alert(" + JsonConvert.SerializeObject(message) + ");"); }

            internal void NotifyFileEmpty() { Tip(LandaTix.Res.Setting.String1); }
            internal void NotifyCsvInvalid() { Tip(LandaTix.Res.Setting.String80); }
            internal void NotifyExcelInvalid() { Tip(LandaTix.Res.Setting.String80); }
            internal void NotifyNoData() { Tip(LandaTix.Res.Setting.String1); }
            internal void NotifyTooManyRows() { Tip(LandaTix.Res.Setting.String80); }
            internal void NotifyColumnsMissing() { Tip(LandaTix.Res.Setting.String80); }
            internal void NotifyImportError() { Tip(LandaTix.Res.Setting.String52); }
        }

        /// <summary>导入的结果: the server's reply handed to the page.</summary>
        private sealed class MGJsonResult
        {
            internal ReplyImportScope scope;
            internal bool success;
            internal JObject jData;

            internal void doSend()
            {
                scope.outer.owner.parentForm.ExecuteJavascript("importReply(" + JsonConvert.SerializeObject(new { success = success, data = jData?["data"] }) + ");");
            }
        }
    }
}
