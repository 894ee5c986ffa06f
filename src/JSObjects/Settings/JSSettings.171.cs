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
        public void Save(string param, IJavascriptCallback callback)
        {
            // The HTTP call runs off the UI thread.
            ThreadHelper.ExcuteWork(w =>
            {
                try
                {
                    var Url = Config.ServerURL + Setting.String65;
                    var result = HttpModule.HttpPost_WithAuth(Url, JObject.Parse(param));
                    // Starts as error, so a non-OK status shows the network error in the page.
                    EnumErrorCode code = EnumErrorCode.error;
                    JObject jData = null;
                    if (result.StatusCode == HttpStatusCode.OK)
                    {
                        jData = JObject.Parse(result.Html);
                        if (jData != null)
                            code = (EnumErrorCode)CheckData.Check_Int(jData[ParseData.code]);
                    }

                    // The callback and the page script run on parentForm's UI thread, not on the
                    // worker.
                    ControlExtensions.InvokeOnUiThreadIfRequired(parentForm, () =>
                    {
                        // Only a success code can reach this point with jData set, because code
                        // stays error unless the response was OK and parsed. The page gets the
                        // server data together with Config.APIURL.
                        if (code == EnumErrorCode.success)//确保设置完毕
                            callback.ExecuteAsync(JsonConvert.SerializeObject(new { data = jData[ParseData.data], Config.APIURL }, Formatting.None));
                        else
                            parentForm.ExecuteJavascript($"{PromptMsg.NetError_Server}{Setting.String1}{Setting.String54}");
                    });
                }
                catch (Exception ex)
                {
                    // A failed request or unparsable body is only logged here. The callback never
                    // runs and the page gets no error prompt.
                    LogHelper.Log($"{Setting.String55}{ex.ToString()}");
                }
            });
        }
        public void Get(string param, IJavascriptCallback callback)
        {
            ThreadHelper.ExcuteWork(w =>
            {
                try
                {
                    // Ids are padded to two digits: Id 7 shows as "Name[07]", while Id 123 shows
                    // as "Name[123]".
                    var op = SettingCacheManager.GetOperatorList(null).Select(a => new { key = a.Id, value = $"{a.Name}[{a.Id.ToString("00")}]", selected = a.Selected });
                    var group = SettingCacheManager.GetGroupList(null).OrderBy(a => a.GroupId);//排序：从低到高
                    ControlExtensions.InvokeOnUiThreadIfRequired(parentForm, () =>
                    {
                        callback.ExecuteAsync(JsonConvert.SerializeObject(new { op, group }));
                    });
                }
                catch (Exception ex)
                {
                    LogHelper.Log($"{Setting.String56}{ex.ToString()}");
                }
            });
        }
        public void FindRemind(string param, IJavascriptCallback callback)
        {
            ThreadHelper.ExcuteWork(w =>
            {
                try
                {
                    var Url = Config.ServerURL + Setting.String66;
                    // This request sends no body.
                    var result = HttpModule.HttpPost_WithAuth(Url, null);
                    EnumErrorCode code = EnumErrorCode.error;
                    JObject jData = null;
                    if (result.StatusCode == HttpStatusCode.OK)
                    {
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
