/*
 * Exposes two page-callable settings actions that send the page's JSON to a server endpoint and
 * report the outcome back to the page. Both methods follow the same path. They post the
 * deserialized JSON with authorization on a background task and parse the reply. A call counts as
 * a success only when the reply is HTTP 200, its body is a JSON object, and its status code maps
 * to the success enum value. On failure the page shows an alert; on success the named JavaScript
 * callback is called with the reply's message field, and both run on the UI thread.
 */
using CefSharp;
using CefSharp.WinForms.Internals;
using LandaTix.Code.Common;
using LandaTix.Code.Enums;
using LandaTix.Forms;
using LandaTix.Res;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Threading.Tasks;

namespace LandaTix.Code.JSObjects.Settings
{
    /// <summary>
    /// 设置界面JS交互类
    /// </summary>
    public partial class JSSettings
    {
        #region 修改密码

        /// <summary>
        /// 更新密码
        /// </summary>
        public void UpdatePassword(string json, string callback)
        {
            // The HTTP call runs off the calling thread, so the caller returns at once and the
            // result reaches the page later.
            Task.Run(() =>
            {
                try
                {
                    var url = Config.ServerURL + "/api/user/SubmitUpdatePassword";
                    // The page's JSON string is deserialized to a generic object and used as the
                    // POST body.
                    var m = HttpModule.HttpPost_WithAuth(url, JsonConvert.DeserializeObject(json));
                    var success = false;
                    Newtonsoft.Json.Linq.JObject jData = null;
                    if (m.StatusCode == System.Net.HttpStatusCode.OK)
                    {
                        // The "as" cast gives null when the body parses to something other than a
                        // JSON object, such as an array, and that case counts as failure.
                        jData = JsonConvert.DeserializeObject(m.Html) as Newtonsoft.Json.Linq.JObject;
                    }

                    var isSucess = jData != null;

                    if (isSucess)
                    {
                        // The status field is read as an int through Check_Int and then cast to
                        // the enum.
                        var errCode = (EnumErrorCode)CheckData.Check_Int(jData[Config.DATA_STATUS_CODE]);
                        if (errCode == EnumErrorCode.success)
                        {
                            success = true;
                        }

                    }
                    parentForm.InvokeOnUiThreadIfRequired(() =>
                    {
                        if (!success)
                        {
                            // A non-200 reply, a body that is not an object and a non-success code
                            // all show this same alert text.
                            parentForm.ExecuteJavascript("alert('" + Setting.String52 + "')");
                            return;

                        }
                        // The message is serialized so it becomes a valid JavaScript literal, for
                        // example callback "done" with message ok gives done("ok").
                        parentForm.ExecuteJavascript(callback + "(" + JsonConvert.SerializeObject(jData[Config.DATA_STATUS_MESSAGE], Formatting.None) + ")");
                    });
                }
                catch (Exception ex)
                {
                    // An exception thrown before the UI-thread step is only logged, so the page
                    // gets neither the alert nor the callback.
                    LogHelper.Log("JsApi UpdatePassword Error：" + ex.ToString());
                }
            });

        }

        #endregion

        #region 更新声音提示
        /// <summary>
        /// 更新声音提示
        /// </summary>
        public void UpdateSoundPolicy(string json, string callback)
        {
            // Same flow as UpdatePassword, aimed at the sound policy endpoint.
            Task.Run(() =>
            {
                try
                {
                    var url = Config.ServerURL + "/api/user/SubmitUpdateSoundPolicy";
                    var m = HttpModule.HttpPost_WithAuth(url, JsonConvert.DeserializeObject(json));
                    var success = false;
                    Newtonsoft.Json.Linq.JObject jData = null;
                    if (m.StatusCode == System.Net.HttpStatusCode.OK)
                    {
                        jData = JsonConvert.DeserializeObject(m.Html) as Newtonsoft.Json.Linq.JObject;
                    }

                    var isSucess = jData != null;

                    if (isSucess)
                    {
                        var errCode = (EnumErrorCode)CheckData.Check_Int(jData[Config.DATA_STATUS_CODE]);
                        if (errCode == EnumErrorCode.success)
                        {
                            success = true;
                        }

                    }
                    parentForm.InvokeOnUiThreadIfRequired(() =>
                    {
                        if (!success)
                        {
                            parentForm.ExecuteJavascript("alert('" + Setting.String52 + "')");
                            return;

                        }
                        parentForm.ExecuteJavascript(callback + "(" + JsonConvert.SerializeObject(jData[Config.DATA_STATUS_MESSAGE], Formatting.None) + ")");
                    });
                }
                catch (Exception ex)
                {
                    LogHelper.Log("JSSettings UpdateSoundPolicy Error：" + ex.ToString());
                    return;
                }
            });
        }

        #endregion
    }
}
