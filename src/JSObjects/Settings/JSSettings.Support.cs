using System;
using System.Threading.Tasks;
using CefSharp;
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
}
}
