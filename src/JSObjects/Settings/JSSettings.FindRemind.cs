/*
 * Fetches reminder data from the server on a worker thread started by ThreadHelper.ExcuteWork, and
 * passes the response's data member to the page's callback. If the request or its code fails, it
 * runs an error prompt on the form instead. The reply is marshalled to the form's UI thread before
 * any callback or script runs.
 */
using CefSharp;
using CefSharp.WinForms.Internals;
using LandaTix.Code.Common;
using LandaTix.Code.Enums;
using LandaTix.Code.Models;
using LandaTix.Res;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Linq;
using System.Net;

namespace LandaTix.Code.JSObjects.Settings
{
    public partial class JSSettings
    {
        public void FindRemind(string param, IJavascriptCallback callback)
        {
            ThreadHelper.ExcuteWork(w =>
            {
                try
                {
                    var Url = Config.ServerURL + Setting.String66;
                    // This request sends no body.
                    var result = HttpModule.HttpPost_WithAuth(Url, null);
                    // code starts as error, so a non-OK status skips straight to the prompt
                    // branch; only a parsed code equal to success reaches the callback.
                    EnumErrorCode code = EnumErrorCode.error;
                    JObject jData = null;
                    if (result.StatusCode == HttpStatusCode.OK)
                    {
                        // JObject.Parse throws on a body that is not a JSON object. That lands in
                        // the catch below, which only logs, so the page then gets neither the
                        // callback nor the prompt.
                        jData = JObject.Parse(result.Html);
                        if (jData != null)
                            code = (EnumErrorCode)CheckData.Check_Int(jData[ParseData.code]);
                    }

                    ControlExtensions.InvokeOnUiThreadIfRequired(parentForm, () =>
                    {
                        if (code == EnumErrorCode.success)
                            callback.ExecuteAsync(JsonConvert.SerializeObject(jData[ParseData.data], Formatting.None));
                        else
                            parentForm.ExecuteJavascript($"{PromptMsg.NetError_Server}{Setting.String1}{Setting.String54}");
                    });
                }
                catch (Exception ex)
                {
                    LogHelper.Log($"{Setting.String57}{ex.ToString()}");
                }
            });
        }
    }
}
