/*
 * Two handlers each take a JSON string, post it to a server endpoint through
 * HttpModule.HttpPost_WithAuth on a pool thread, and read a numeric "code" field from the JSON
 * reply. They report the outcome back through the shared parentForm by running edit_success() or
 * edit_fail(...) as script on its UI thread. Any exception is logged and produces no script
 * callback.
 */
using System;
using System.Threading.Tasks;
using LandaTix.Code.Common;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using CefSharp.WinForms.Internals;
using System.Net;

namespace LandaTix.Code.JSObjects.Settings
{
    public partial class JSSettings
    {
        /// <summary>
        /// 修改管理员账号密码或用户昵称
        /// </summary>
        /// <param name="param">
        /// 账户昵称,账户密码...
        /// </param>
        public void jsSettingEditData(string param)
        {
            // The work runs on a pool thread, so the method returns before the request finishes
            // and reports only through the script callbacks.
            Task.Run(() =>
            {
                try
                {
                    string url = Config.ServerURL + "/jeecg-boot/chat/myfriends/editNicknameOrPasswd";
                    // Malformed or null param makes DeserializeObject throw, which lands in the
                    // catch below with no callback.
                    HttpResult result = HttpModule.HttpPost_WithAuth(url, JsonConvert.DeserializeObject(param));

                    // Starts as error so a non-OK status, a reply that is not a JSON object, or a
                    // missing code all take the failure branch.
                    LandaTix.Code.Enums.EnumErrorCode code = Enums.EnumErrorCode.error;
                    JObject jObject = null;

                    if (result.StatusCode == HttpStatusCode.OK)
                    {
                        // The as cast gives null when the body is a JSON array or scalar rather
                        // than an object.
                        jObject = JsonConvert.DeserializeObject(result.Html.ToString()) as JObject;
                        if (jObject != null)
                        {
                            code = (Enums.EnumErrorCode)CheckData.Check_Int(jObject["code"]);
                        }
                    }

                    // The script call is marshalled to the form's UI thread because this lambda
                    // runs on a pool thread.
                    parentForm.InvokeOnUiThreadIfRequired(() =>
                    {
                        if (code == Enums.EnumErrorCode.success)
                        {
                            parentForm.ExecuteJavascript(@"edit_success();");
                        }
                        else
                        {
                            // Every failure here reports -1 with the same resource message,
                            // whatever the server returned.
                            parentForm.ExecuteJavascript(@"edit_fail(-1,'" +
                                LandaTix.Res.Setting.String1 + @"');");
                        }
                    });
                }
                catch (Exception ex)
                {
                    // Only logged, so on an exception the page never receives success or failure.
                    LogHelper.Log(LandaTix.Res.Setting.String0 + ex.ToString());

                }
            });
        }

        /// <summary>
        /// 修改管理员账户重要配置
        /// </summary>
        /// <param name="param">
        /// 详情
        /// </param>
        public void jsSettingEditConfig(string param)
        {
            Task.Run(() =>
            {
                try
                {
                    string url = Config.ServerURL + "/jeecg-boot/chat/myfriends/editConfig";
                    HttpResult result = HttpModule.HttpPost_WithAuth(url, JsonConvert.DeserializeObject(param));

                    LandaTix.Code.Enums.EnumErrorCode code = Enums.EnumErrorCode.error;
                    JObject jData = null;

                    if (result.StatusCode == HttpStatusCode.OK)
                    {
                        jData = JsonConvert.DeserializeObject(result.Html.ToString()) as JObject;
                        if (jData != null)
                        {
                            code = (Enums.EnumErrorCode)CheckData.Check_Int(jData["code"]);
                        }
                    }

                    parentForm.InvokeOnUiThreadIfRequired(() =>
                    {
                        // Unlike the nickname and password handler, a parsed reply with a failure
                        // code is told apart from having no usable reply.
                        if (jData != null)
                        {
                            if (code == Enums.EnumErrorCode.success)
                            {
                                parentForm.ExecuteJavascript(@"edit_success();");
                            }
                            else
                            {
                                // The reply's data field is passed as a JSON literal; if it is
                                // absent, SerializeObject(null) yields null.
                                parentForm.ExecuteJavascript(@"edit_fail(" + JsonConvert.SerializeObject(jData["data"]) + @",'" +
                                     LandaTix.Res.Setting.String10 + @"');");
                            }
                        }
                        else
                        {
                            parentForm.ExecuteJavascript(@"edit_fail(-1,'" +
                                LandaTix.Res.Setting.String1 + @"');");
                        }
                    });
                }
                catch (Exception ex)
                {
                    LogHelper.Log(LandaTix.Res.Setting.String0 + ex.ToString());
                }
            });
        }
    }
}
