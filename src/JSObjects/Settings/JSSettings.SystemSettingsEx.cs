/*
 * Loads and saves system settings for a CefSharp settings page, doing the HTTP work on a
 * thread-pool task so the UI thread is not blocked. Both methods follow the same path: call
 * GetSystemSettings or SaveSystemSettings, accept the reply only on HTTP 200 with a JSON object
 * body, and read its "code" field as an EnumErrorCode. The result is then marshalled back to the
 * parent form's UI thread, where the page gets either a JavaScript callback or an error or success
 * message.
 */
using CefSharp;
using CefSharp.WinForms.Internals;
using LandaTix.Code.Common;
using LandaTix.Code.Enums;
using LandaTix.Code.Models;
using LandaTix.Forms;
using LandaTix.Res;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;

namespace LandaTix.Code.JSObjects.Settings
{
    public partial class JSSettings
    {
        #region 获取系统设置的值

        /// <summary>
        /// Returns at once; the reply goes through the shared callback field rather than a
        /// parameter, so that field must be set before this is called.
        /// </summary>
        public void GetSystemSettings_ex(string op, int accessway)
        {
            Task.Run(() =>
            {
                try
                {
                    // Each entry pairs one setting key with the caller's op, and all twenty-one
                    // are sent in this order in a single request.
                    var checkKeys = new List<object>();
                    checkKeys.Add(new { key = "accordVolume", op });
                    checkKeys.Add(new { key = "openudp", op });
                    checkKeys.Add(new { key = "autoStart", op });
                    checkKeys.Add(new { key = "autoCompatible", op });
                    checkKeys.Add(new { key = "rechargeQuickly", op });
                    checkKeys.Add(new { key = "doubleClickModel", op });
                    checkKeys.Add(new { key = "autoSaveP2P", op });
                    checkKeys.Add(new { key = "autoReceiveSetAvatar", op });
                    checkKeys.Add(new { key = "settingKey09", op });
                    checkKeys.Add(new { key = "settingKey10", op });
                    checkKeys.Add(new { key = "settingKey11", op });
                    checkKeys.Add(new { key = "settingKey12", op });
                    checkKeys.Add(new { key = "settingKey13", op });
                    checkKeys.Add(new { key = "settingKey14", op });
                    checkKeys.Add(new { key = "settingKey15", op });
                    checkKeys.Add(new { key = "settingKey16", op });
                    checkKeys.Add(new { key = "settingKey17", op });
                    checkKeys.Add(new { key = "settingKey18", op });
                    checkKeys.Add(new { key = "settingKey19", op });
                    checkKeys.Add(new { key = "settingKey20", op });
                    checkKeys.Add(new { key = "settingKey21", op });

                    var result = GetSystemSettings(checkKeys);

                    // Any status other than 200 leaves code at error, so the page is shown the
                    // error message.
                    bool webSuccess = result.StatusCode == HttpStatusCode.OK;
                    JObject jObj = null;

                    var code = EnumErrorCode.error;
                    if (webSuccess)
                    {
                        // A body that parses to something other than a JSON object becomes null
                        // here and keeps code at error; text that is not valid JSON throws and is
                        // handled by the catch below.
                        jObj = JsonConvert.DeserializeObject(result.Html) as JObject;
                        bool ossSuccess = jObj != null;
                        if (ossSuccess)
                        {
                            code = (EnumErrorCode)(CheckData.Check_Int(jObj["code"]));
                        }
                    }

                    bool success = code == EnumErrorCode.success;

                    JObject jData = new JObject();

                    if (success)
                    {
                        // This is read only when the server code is success; an exception from
                        // this conversion ends in the catch, so the page gets no callback.
                        List<ParamItem> data = jObj["data"].ToObject<List<ParamItem>>();

                        jData["data"] = Consts.ParamsToJObject(data);

                        // The "code" key carries the caller's accessway back to the page, not the
                        // server's status code.
                        jData["code"] = accessway;

                        jData["op"] = op;
                    }

                    // The CefSharp callback and the form's script calls are made from the UI
                    // thread, so both outcomes are marshalled there.
                    parentForm.InvokeOnUiThreadIfRequired(() =>
                    {
                        if (success)
                        {
                            this.callback.ExecuteAsync(JsonConvert.SerializeObject(jData, Formatting.None));
                        }
                        else
                        {
                            (parentForm as FSettings).ExecuteJavascript($"window.showError('{Public.String48}')");
                        }
                    });
                }
                catch (Exception e)
                {
                    // Exceptions are only logged, so the page receives neither data nor an error
                    // message.
                    LogHelper.Log("GetSystemSettings_ex exception: " + e.ToString());
                }
            });
        }

        #endregion 获取系统设置的值

        #region 保存系统设置的值

        /// <summary>
        /// Unlike the getter, this uses the callback passed in, and it echoes jsarray, accessway
        /// and op back to the page.
        /// </summary>
        public void SaveSystemSettings_ex(string jsarray, IJavascriptCallback callback, int accessway, string op)
        {
            Task.Run(() =>
            {
                try
                {
                    // The JSON literal null gives a null array, and the method then returns
                    // without calling back; input that is not an array throws into the catch.
                    var cmd_array = JsonConvert.DeserializeObject<JArray>(jsarray);

                    if (cmd_array == null)
                    {
                        return;
                    }

                    var res = SaveSystemSettings(cmd_array.ToObject<List<object>>());

                    bool webSuccess = res.StatusCode == HttpStatusCode.OK;
                    JObject jObj = null;

                    var code = EnumErrorCode.error;
                    if (webSuccess)
                    {
                        jObj = JsonConvert.DeserializeObject(res.Html) as JObject;
                        bool ossSuccess = jObj != null;
                        if (ossSuccess)
                        {
                            code = (EnumErrorCode)(CheckData.Check_Int(jObj["code"]));
                        }
                    }

                    parentForm.InvokeOnUiThreadIfRequired(() =>
                    {
                        if (code == EnumErrorCode.success)
                        {
                            (parentForm as FSettings).ExecuteJavascript($"showSuccess('{Public.String34}')");
                        }
                        else
                        {
                            (parentForm as FSettings).ExecuteJavascript($"showError('{Public.String33}')");
                        }

                        // Runs after either message, with the numeric server code (error when the
                        // request failed), so the page can act on the outcome.
                        callback.ExecuteAsync(jsarray, accessway, op, (int)(code));
                    });
                }
                catch (Exception e)
                {
                    // A failure before the UI step means the callback is never called.
                    LogHelper.Log("SaveSystemSettings_ex exception: " + e.ToString());
                }
            });
        }

        #endregion 保存系统设置的值
    }
}
