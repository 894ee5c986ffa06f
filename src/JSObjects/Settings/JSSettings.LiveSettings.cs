/*
 * Two JavaScript-callable methods fetch system settings without blocking the caller. Each queues a
 * thread-pool work item that sends a fixed list of nine setting keys through a same-named overload
 * taking that list. It then parses the returned body as a JSON object and reads its errorCode. On
 * success the settings items are converted with Consts.ParamsToJObject and sent back as a
 * serialized string through the browser callback; on any other outcome an alert is run in the page
 * instead, both via parentForm on the UI thread. A private helper tests whether a string holds
 * only script-name characters.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using CefSharp;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using CefSharp.WinForms;
using CefSharp.WinForms.Internals;
using LandaTix.Code.Common;
using LandaTix.Code.Enums;
using LandaTix.Forms;
using LandaTix.Code.Models;
using LandaTix.Controls;
using System.Windows.Forms;
using System.Net;

namespace LandaTix.Code.JSObjects.Settings
{
    /// <summary>
    /// 配置相关
    /// </summary>
    /// <remarks>
    /// 配置信息与缓存信息
    /// </remarks>
    public partial class JSSettings
    {
        /// <summary>
        /// 获取系统配置(配置化信息)
        /// </summary>
        /// <param name="callback">回调 返回对应配置信息</param>
        /// <returns>
        /// JObject 返回key value的键值对对象
        /// </returns>
        public void GetSystemSettingsByOp(IJavascriptCallback callback)
        {

            // The request runs on a pool thread so the calling browser thread is not held up, and
            // the result is handed back later through parentForm.
            ThreadPool.QueueUserWorkItem(delegate
            {
                try
                {
                    JObject data = new JObject();
                    List<object> param_list = new List<object>();
                    param_list.Add(new { key = "setting_key_1" });
                    param_list.Add(new { key = "setting_key_2" });
                    param_list.Add(new { key = "setting_key_3" });
                    param_list.Add(new { key = "setting_key_4" });
                    param_list.Add(new { key = "setting_key_5" });
                    param_list.Add(new { key = "setting_key_6" });
                    param_list.Add(new { key = "setting_key_7" });
                    param_list.Add(new { key = "setting_key_8" });
                    param_list.Add(new { key = "setting_key_9" });
                    var result = GetSystemSettingsByOp(param_list);
                    JObject json = null;
                    // The code starts as error, so a non-OK status, a body that is not a JSON
                    // object, or an errorCode other than success all end in the alert branch
                    // below.
                    EnumErrorCode code = EnumErrorCode.error;
                    bool isOk = (result.StatusCode == System.Net.HttpStatusCode.OK);
                    if (isOk)
                    {
                        json = JsonConvert.DeserializeObject(result.Html) as JObject;
                        if (json != null)
                        {

                            code = (EnumErrorCode)CheckData.Check_Int(json["errorCode"]);

                            if (code == EnumErrorCode.success)
                            {
                                // In this response the item list sits one level deeper, under
                                // settings.settings, beside settings.others. If settings itself is
                                // absent, this indexer throws, and the catch only logs it.
                                if (json["settings"]["settings"] != null)
                                {
                                    List<ParamItem> paramList = (json["settings"]["settings"]).ToObject<List<ParamItem>>();
                                    data["settings"] = Consts.ParamsToJObject(paramList);
                                }
                                else
                                {
                                    data["settings"] = null;
                                }
                                // others is copied whether or not the nested list was present, so
                                // the page can receive {"settings":null,"others":...}.
                                data["others"] = json["settings"]["others"];
                            }
                        }
                    }
                    // Both branches touch browser objects, so they are dispatched through
                    // parentForm's UI-thread helper rather than run on the pool thread.
                    parentForm.InvokeOnUiThreadIfRequired(() =>
                    {
                        if (code == EnumErrorCode.success)
                        {
                            // The callback receives a compact JSON string, not an object, so the
                            // page side has to parse it.
                            callback.ExecuteAsync(JsonConvert.SerializeObject(data, Newtonsoft.Json.Formatting.None));
                        }
                        else
                        {
                            parentForm.ExecuteJavascript("alert('" + Res.Public.String48 + "')");
                        }
                    });


                }
                catch (Exception ex)
                {
                    // Exceptions are only logged; if one is thrown before the UI dispatch, neither
                    // the callback nor the alert runs.
                    LogHelper.Log("GetSystemSettingsByOp::Exception" + ex.ToString());
                }
            });
        }

        /// <summary>
        /// Returns true only for a non-empty string whose every character is a letter, digit,
        /// underscore, dollar sign or dot. For example, "app.onReady" passes, "" fails the empty
        /// check, and "a-b" fails at the hyphen.
        /// </summary>
        private static bool IsScriptName(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return false;
            }
            foreach (char c in name)
            {
                if (!(char.IsLetterOrDigit(c) || c == '_' || c == '$' || c == '.'))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// 获取直播配置信息
        /// </summary>
        /// <param name="op">对应的操作代码</param>
        /// <param name="accessway">直播方式</param>
        /// <param name="callback">回调 返回直播相关参数</param>
        public void GetSystemSettings(string op, int accessway, IJavascriptCallback callback)
        {
            // The flow matches GetSystemSettingsByOp, but each key is sent paired with op, and the
            // response holds the item list directly under settings.
            ThreadPool.QueueUserWorkItem(delegate
            {
                try
                {
                    JObject data = new JObject();
                    List<object> param_list = new List<object>();
                    // All nine entries carry the same op as their value.
                    param_list.Add(new { key = "setting_key_1", value = op });
                    param_list.Add(new { key = "setting_key_2", value = op });
                    param_list.Add(new { key = "setting_key_3", value = op });
                    param_list.Add(new { key = "setting_key_4", value = op });
                    param_list.Add(new { key = "setting_key_5", value = op });
                    param_list.Add(new { key = "setting_key_6", value = op });
                    param_list.Add(new { key = "setting_key_7", value = op });
                    param_list.Add(new { key = "setting_key_8", value = op });
                    param_list.Add(new { key = "setting_key_9", value = op });
                    HttpResult result = GetSystemSettings(param_list);
                    JObject json = null;
                    EnumErrorCode code = EnumErrorCode.error;
                    if (result.StatusCode == System.Net.HttpStatusCode.OK)
                    {
                        json = JsonConvert.DeserializeObject(result.Html) as JObject;
                        if (json != null)
                        {
                            code = (EnumErrorCode)CheckData.Check_Int(json["errorCode"]);

                            if (code == EnumErrorCode.success)
                            {

                                // There is no null check here: a missing settings token makes this
                                // call throw, which goes to the catch without any reply to the
                                // page.
                                List<ParamItem> paramList = (json["settings"]).ToObject<List<ParamItem>>();
                                data["settings"] = Consts.ParamsToJObject(paramList);
                                // accessway and op are echoed back beside the settings, so the
                                // page receives them together with the result.
                                data["accessway"] = accessway;
                                data["op"] = op;
                            }
                        }
                    }
                    parentForm.InvokeOnUiThreadIfRequired(() =>
                    {
                        if (code == EnumErrorCode.success)
                        {
                            callback.ExecuteAsync(JsonConvert.SerializeObject(data, Newtonsoft.Json.Formatting.None));
                        }
                        else
                        {
                            parentForm.ExecuteJavascript("alert('" + Res.Public.String48 + "')");
                        }
                    });
                }
                catch (Exception ex)
                {
                    // Failures are logged and swallowed, so the page gets no callback and no
                    // alert.
                    LogHelper.Log("GetSystemSettingsByOp::Exception" + ex.ToString());
                }
            });

        }
    }
}
