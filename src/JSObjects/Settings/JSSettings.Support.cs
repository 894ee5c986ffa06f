using System;
using System.Threading.Tasks;
using CefSharp;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using LandaTix.Code.Common;
using LandaTix.Code.Enums;

namespace LandaTix.Code.JSObjects.Settings {
    public partial class JSSettings {
        // 当前对象
        private JSSettings currentObject;
        // 页面回调 (read by pieces that never set it)
        private IJavascriptCallback callback;

        /// <summary>
        /// 后台执行: the page's call returns at once; the action runs on a worker thread, its error logged.
        /// </summary>
        private void BeginInvoke(Action act) {
            Task.Run(() => {
                try {
                    act();
                } catch (Exception ex) {
                    LogHelper.Log("JSSettings.BeginInvoke:" + ex.ToString());
                }
            });
        }
    
        /// <summary>
        /// 提交设置的结果: the page's tip, saved or failed.
        /// </summary>
        private void ShowSubmitSettingResult(EnumErrorCode code) {
            parentForm.ExecuteJavascript(code == EnumErrorCode.success ? Res.Lang.Js_SaveSetting_Success : "layer.msg('" + Res.Setting.String81 + "');");
        }

        /// <summary>
        /// 调用页面函数: fn(data) on the window's page (data is a script value).
        /// </summary>
        private static void ExecuteScriptAsync(LandaTix.Forms.FSettings form, string fn, string data) {
            form.ExecuteJavascript(fn + "(" + data + ");");
        }

        /// <summary>
        /// 导入聊天记录: the workbook's first sheet (a row a record, the first row naming the fields)
        /// sent to the server with the page's kind, source and mode; the callback gets the server's code
        /// and the number of records it took.
        /// </summary>
        private void importChatRecords(string filename, int kind, int isource, int imode, IJavascriptCallback callback) {
            try {
                JArray records = new JArray();
                using (var stream = new System.IO.FileStream(filename, System.IO.FileMode.Open, System.IO.FileAccess.Read)) {
                    NPOI.SS.UserModel.ISheet sheet = NPOI.SS.UserModel.WorkbookFactory.Create(stream).GetSheetAt(0);
                    NPOI.SS.UserModel.IRow head = sheet.GetRow(sheet.FirstRowNum);
                    for (int r = sheet.FirstRowNum + 1; head != null && r <= sheet.LastRowNum; r++) {
                        NPOI.SS.UserModel.IRow row = sheet.GetRow(r);
                        if (row == null) continue;
                        JObject record = new JObject();
                        for (int c = 0; c < head.LastCellNum; c++)
                            record[head.GetCell(c)?.ToString() ?? c.ToString()] = row.GetCell(c)?.ToString() ?? string.Empty;
                        records.Add(record);
                    }
                }
                HttpResult result = HttpModule.HttpPost_WithAuth(Config.ServerURL + "/chat/importrecords", new { kind = kind, source = isource, mode = imode, records = records });
                JObject jData = JsonConvert.DeserializeObject(result.Html) as JObject;
                callback.ExecuteAsync(jData == null ? (int)EnumErrorCode.error : CheckData.Check_Int(jData["code"]), jData == null ? 0 : CheckData.Check_Int(jData["data"]?["count"]));
            } catch (Exception ex) {
                LogHelper.Log("JSSettings.importChatRecords:" + ex.ToString());
                callback.ExecuteAsync((int)EnumErrorCode.error, 0);
            }
        }

        /// <summary>
        /// 设置保存的内容: the page's settings with the chat-saving choice (SaveChat, isSaveChat) and the tip.
        /// </summary>
        private JObject getSettingJObject(string param, string url, string SaveChatStr, string tips) {
            JObject jData = JsonConvert.DeserializeObject(param) as JObject ?? new JObject();
            jData["SaveChat"] = SaveChatStr;
            jData["isSaveChat"] = SaveChatStr == "yes";
            jData["tips"] = tips;
            return jData;
        }

        /// <summary>
        /// "时间|是否" 中的是否
        /// </summary>
        private static bool BoolStr(string value) {
            string[] parts = (value ?? string.Empty).Split('|');
            return parts.Length > 1 && CheckData.Check_Bool(parts[1]);
        }
}
}
