/*
 * These methods let page script in the embedded browser call server endpoints: each posts the
 * caller's JSON text as an authenticated request to a path under Config.ServerURL and then reads
 * the integer "code" field from the reply. Only EnumErrorCode.success counts as success, and a
 * non-OK HTTP status counts as failure. The reply is always acted on inside
 * parentForm.InvokeOnUiThreadIfRequired, where script runs through parentForm.ExecuteJavascript.
 * On success the two callback-taking methods return the reply's data to the named page function,
 * and SaveSetting shows a message. On failure all three show the same MessageHelper popup.
 */
using System;
using LandaTix.Code.Common;
using Newtonsoft.Json.Linq;
using CefSharp.WinForms;
using CefSharp.WinForms.Internals;
using LandaTix.Res;
using LandaTix.Code.Enums;
using Newtonsoft.Json;
using System.Windows.Forms;
using System.Configuration;

namespace LandaTix.Code.JSObjects.Settings
{
    public partial class JSSettings
    {

        //检查密码是否正确
        public void CheckPassword(string param, string callback)
        {
            string url;
            HttpResult result;
            JObject jData = null;
            bool success;
            EnumErrorCode code;

            try
            {
                url = Config.ServerURL + "/checkpassword";
                result = HttpModule.HttpPost_WithAuth(url, JsonConvert.DeserializeObject(param));
                // The code starts as error, so a non-OK status or a body that is not a JSON object
                // falls through to the popup branch.
                code = EnumErrorCode.error;
                success = result.StatusCode == System.Net.HttpStatusCode.OK;

                if (success)
                {
                    // When the body is valid JSON but not an object, such as an array, "as
                    // JObject" gives null and the code stays error.
                    jData = JsonConvert.DeserializeObject(result.Html) as JObject;
                    if (jData != null)
                    {
                        code = (EnumErrorCode)CheckData.Check_Int(jData[CJsonKeyName.code]);
                    }
                }

                //执行回调函数
                parentForm.InvokeOnUiThreadIfRequired(new Action(() =>
                {
                    // This lambda captures code and jData by reference and reads them only when it
                    // runs on the UI thread.
                    if (code == EnumErrorCode.success)
                    {
                        // The data token is serialized compactly, then wrapped by
                        // JsonConvert.ToString as a single-quoted, escaped JavaScript string. For
                        // example, data {"a":1} runs callback(1,'{"a":1}'), so the page receives
                        // text that it must parse itself.
                        parentForm.ExecuteJavascript(callback + "(1," + JsonConvert.ToString(JsonConvert.SerializeObject(jData[CJsonKeyName.data], Formatting.None), '\'') + ")");
                    }
                    else
                    {
                        parentForm.ExecuteJavascript("MessageHelper('" + RString.System + "','" + Setting.String52 + "',1);");
                    }
                }));
            }
            catch (Exception ex)
            {
                // An exception thrown before the UI dispatch is only logged, so the page gets
                // neither the callback nor the popup.
                LogHelper.Log(".checkpassword; " + ex.ToString());
            }
        }

        //保存系统设置
        public void SaveSystemSetting(string param, string callback)
        {
            string url;
            HttpResult result;
            JObject jData = null;
            bool success;
            EnumErrorCode code;

            try
            {
                url = Config.ServerURL + "savesystemsetting";
                result = HttpModule.HttpPost_WithAuth(url, JsonConvert.DeserializeObject(param));
                success = result.StatusCode == System.Net.HttpStatusCode.OK;

                if (success)
                {
                    jData = JsonConvert.DeserializeObject(result.Html) as JObject;
                    // After this line, success holds the server's verdict rather than the HTTP
                    // status, so an OK response with a non-success code still shows the popup.
                    code = (EnumErrorCode)CheckData.Check_Int(jData[CJsonKeyName.code]);
                    if (code == EnumErrorCode.success)
                    {
                        success = true;
                    }
                    else
                    {
                        success = false;
                    }
                }
                else
                {
                    // jData stays null here, and the lambda reads jData only on the success
                    // branch, which is reached only after a reply was parsed.
                    jData = null;
                }

                //执行回调函数
                parentForm.InvokeOnUiThreadIfRequired(new Action(() =>
                {
                    if (success)
                    {
                        // This uses the same callback format as CheckPassword: the first argument
                        // is 1 and the second is the data as a single-quoted JSON string.
                        parentForm.ExecuteJavascript(callback + "(1," + JsonConvert.ToString(JsonConvert.SerializeObject(jData[CJsonKeyName.data], Formatting.None), '\'') + ")");
                    }
                    else
                    {
                        parentForm.ExecuteJavascript("MessageHelper('" + RString.System + "','" + Setting.String52 + "',1);");
                    }
                }));
            }
            catch (Exception ex)
            {
                LogHelper.Log(".savesystemsetting; " + ex.ToString());
            }
        }

        //保存设置
        public void SaveSetting(string json)
        {
            string url;
            HttpResult result;
            JObject jData = null;
            bool success;
            EnumErrorCode code;

            try
            {
                url = Config.ServerURL + "savesetting";
                result = HttpModule.HttpPost_WithAuth(url, JsonConvert.DeserializeObject(json));
                // success becomes true only when all of these hold: the status is OK, the body
                // parses to an object, and that object's code equals success.
                success = false;

                if (result.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    jData = JsonConvert.DeserializeObject(result.Html) as JObject;
                    if (jData != null)
                    {
                        code = (EnumErrorCode)CheckData.Check_Int(jData[CJsonKeyName.code]);
                        if (code == EnumErrorCode.success)
                        {
                            success = true;
                        }
                    }
                }

                //执行回调函数
                parentForm.InvokeOnUiThreadIfRequired(new Action(() =>
                {
                    if (success)
                    {
                        // This method takes no callback, so the outcome reaches the page only as a
                        // MessageHelper popup that shows Setting.String51 here or Setting.String52
                        // below.
                        parentForm.ExecuteJavascript("MessageHelper('" + RString.System + "','" + Setting.String51 + "',1);");
                    }
                    else
                    {
                        parentForm.ExecuteJavascript("MessageHelper('" + RString.System + "','" + Setting.String52 + "',1);");
                    }
                }));
            }
            catch (Exception ex)
            {
                // Each method logs with its own endpoint name as a prefix, which shows which call
                // failed.
                LogHelper.Log(".savesetting; " + ex.ToString());
            }
        }
    }
}
