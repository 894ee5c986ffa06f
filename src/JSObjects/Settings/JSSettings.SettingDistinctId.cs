/*
 * Exposes two asynchronous settings queries to page JavaScript through CefSharp callbacks. Each
 * method posts an authenticated request on a background task, reads a numeric code from the JSON
 * reply, and then switches to the UI thread of parentForm. There it either calls the JavaScript
 * callback with serialized data or shows a tip through ShowTip. Both methods end at their catch
 * block on any exception, which only logs it, so the callback and tip never run in that case.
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
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;
using LandaTix.Forms; // 确保引入此命名空间以使用FSettings类

namespace LandaTix.Code.JSObjects.Settings
{
    public partial class JSSettings
    {
        // 从服务端获取用户设置项
        public void GetSetting(IJavascriptCallback callback)
        {
            // The method returns before the request finishes, and the result reaches JavaScript
            // only through the callback.
            Task.Run(() =>
            {
                try
                {
                    JObject data = new JObject();
                    EnumErrorCode code;
                    // 将需要获取的设置项保存到变量 param 中，传给服务端
                    List<object> param = new List<object>();
                    {
                        // Entries are added in pairs: a Translations key followed by the matching
                        // Config.My value. The list therefore alternates key, value for four
                        // settings.
                        param.Add(new SystemSettingParam<string>(Translations.Key_userid));
                        param.Add(new SystemSettingParam<string>(Config.My.Id));

                        param.Add(new SystemSettingParam<string>(Translations.Key_distinct));
                        param.Add(new SystemSettingParam<string>(Config.My.Distinct));
                        param.Add(new SystemSettingParam<string>(Translations.Key_savepath));
                        param.Add(new SystemSettingParam<string>(Config.My.SavePath));
                        param.Add(new SystemSettingParam<string>(Translations.Key_allowreceiveoffline));
                        param.Add(new SystemSettingParam<string>(Config.My.AllowReceiveOffline));
                    }

                    string url = Config.ServerURL + "setting/setting";
                    var re = HttpModule.HttpPost_WithAuth(url, param); // 执行带身份验证的 HTTP POST 请求
                    JObject jData = null;
                    // Every failed path keeps this value: a non-OK status, a reply that is not a
                    // JSON object, or a code other than success.
                    code = EnumErrorCode.error;
                    bool success = (re.StatusCode == HttpStatusCode.OK); // 检查请求是否成功
                    if (success)
                    {
                        // Using as JObject means a reply that is valid JSON but not an object
                        // yields null instead of throwing, and that leads to the tip.
                        jData = JsonConvert.DeserializeObject(re.Html) as JObject; // 解析返回的 JSON 数据
                        if (jData != null)
                        {
                            code = (EnumErrorCode)CheckData.Check_Int(jData[Consts.GetParamName(Prefix.Prefix_服务端通用, 11262)]); // 获取错误代码
                            if (code == EnumErrorCode.success)
                            {
                                JToken result = jData[Consts.GetParamName(Prefix.Prefix_服务端通用, 11286)];
                                // The first four fields are copied as raw tokens under the same
                                // names they have in result. A field absent from result is stored
                                // as null.
                                data[Consts.GetParamName(Prefix.Prefix_服务端通用, 147036)] = result[Consts.GetParamName(Prefix.Prefix_服务端通用, 147036)];
                                data[Consts.GetParamName(Prefix.Prefix_服务端通用, 149456)] = result[Consts.GetParamName(Prefix.Prefix_服务端通用, 149456)];
                                data[Consts.GetParamName(Prefix.Prefix_服务端通用, 50536)] = result[Consts.GetParamName(Prefix.Prefix_服务端通用, 50536)];
                                data[Consts.GetParamName(Prefix.Prefix_服务端通用, 19706)] = result[Consts.GetParamName(Prefix.Prefix_服务端通用, 19706)];
                                // The fifth field is first turned into a List<ParamItem> and then
                                // reshaped by Consts.ParamsToJObject. If that field is absent,
                                // this throws, and the catch logs it without reaching the
                                // callback.
                                data[Consts.GetParamName(Prefix.Prefix_服务端通用, 104744)] = Consts.ParamsToJObject(result[Consts.GetParamName(Prefix.Prefix_服务端通用, 104744)].ToObject<List<ParamItem>>());
                            }
                        }
                    }

                    // 使用 UI 线程调用回调并传递设置项数据
                    this.parentForm.InvokeOnUiThreadIfRequired(() =>
                    {
                        if (code == EnumErrorCode.success)
                        {
                            // JavaScript receives one string argument holding data serialized
                            // without indentation.
                            callback.ExecuteAsync(new object[] { JsonConvert.SerializeObject(data, Formatting.None) }); // 如果成功则执行回调
                        }
                        else
                        {
                            // The resource text is concatenated unquoted, so it lands in the
                            // script exactly as stored, giving ShowTip(<text>,-1);.
                            this.parentForm.ExecuteJavascript(Translations.Main_Javascript_ShowTip + "(" + Res.Public.String48
                                + ",-1);"); // 否则显示提示信息
                        }
                    }); // 结束调用 InvokeOnUiThreadIfRequired 方法
                }
                catch (Exception ex)
                {
                    LogHelper.Log("JSSettings.GetSetting: " + ex.ToString());
                }
            });
        }

        // 获取服务端的设置项和当前用户的账号和分组信息
        public void GetSettingDistinctID(string param, IJavascriptCallback callback)
        {
            Task.Run(() =>
            {
                try
                {
                    // 获取设置项的 Url
                    string url = Config.ServerURL + "setting/distinct-list";
                    // JObject.Parse throws when param is not a JSON object, so malformed input
                    // from the page is only logged.
                    var re = HttpModule.HttpPost_WithAuth(url, JObject.Parse(param)); // 执行带身份验证的 HTTP POST 请求
                    EnumErrorCode code = EnumErrorCode.error;
                    JObject jData = null;
                    // 检查请求是否成功
                    bool success = (re.StatusCode == HttpStatusCode.OK);
                    if (success)
                    {
                        // Unlike GetSetting, Parse throws on a non-object reply, so such a reply
                        // is logged instead of showing the tip.
                        jData = JObject.Parse(re.Html); // 解析返回的 JSON 数据
                        if (jData != null)
                        {
                            code = (EnumErrorCode)CheckData.Check_Int(jData[Consts.GetParamName(Prefix.Prefix_服务端通用, 11262)]); // 获取错误代码
                        }
                    }
                    // 使用 UI 线程调用回调并传递接收到的设置项数据
                    this.parentForm.InvokeOnUiThreadIfRequired(() =>
                    {
                        if (code == EnumErrorCode.success)
                        {
                            // Two arguments are passed: the serialized token under the 11286 name,
                            // which is the string "null" if that field is missing, and the code,
                            // which is always success here.
                            callback.ExecuteAsync(new object[] { JsonConvert.SerializeObject(jData[Consts.GetParamName(Prefix.Prefix_服务端通用, 11286)], Formatting.None), code });
                        }
                        else
                        {
                            // A different resource string, Res.Setting.String1, distinguishes this
                            // failure from the GetSetting tip.
                            this.parentForm.ExecuteJavascript(Translations.Main_Javascript_ShowTip + "(" + Res.Setting.String1
                                + ",-1);"); // 显示错误提示信息
                        }
                    }); // 结束调用 InvokeOnUiThreadIfRequired 方法
                }
                catch (Exception ex)
                {
                    LogHelper.Log("JSSettings.GetSettingDistinctID: " + ex.ToString());
                }
            });
        } // 结束 GetSettingDistinctID 方法
    } // 结束 JSSettings 类
} // 结束 LandaTix.Code.JSObjects.Settings 命名空间
