/*
 * Four methods share one flow. Each takes JSON text from the page and posts it with authentication
 * to its own server endpoint on a thread-pool task. It reads the integer "code" from the JSON
 * reply and then, on the form's UI thread, runs a script that alerts either the reply's "data" or
 * a fixed failure text. Each method returns before its request finishes; an exception inside the
 * task is only logged, so the page then gets no alert.
 */
using LandaTix.Code.Common;
using LandaTix.Code.Enums;
using LandaTix.Forms;
using LandaTix.Res;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Net;
using System.Threading.Tasks;

using CefSharp.WinForms.Internals;

namespace LandaTix.Code.JSObjects.Settings
{
    public partial class JSSettings
    {
        #region 修改密码
        /// <summary>
        /// The param text is parsed into a JSON token before sending, so text that is not valid
        /// JSON throws inside the task and ends in the log only.
        /// </summary>
        public void UpdatePassword(string param)
        {
            // The blocking HTTP call runs on the pool, so the caller is never held up; the result
            // reaches the page later through the alert script.
            Task.Run(() =>
            {
                try
                {
                    var url = Config.ServerURL + "/api/admin/writeUsers";
                    var httpResult = HttpModule.HttpPost_WithAuth(url, JsonConvert.DeserializeObject(param));
                    JObject jData = null;
                    // Any status other than 200 leaves jData null, which falls through to the
                    // failure alert.
                    if (httpResult.StatusCode == HttpStatusCode.OK)
                    {
                        // The "as" cast yields null when the body parses to something other than
                        // an object, such as an array, giving the same failure path as a bad
                        // status.
                        jData = JsonConvert.DeserializeObject(httpResult.Html) as JObject;
                    }

                    // Starts as error so that a missing or unparsed reply counts as failure.
                    EnumErrorCode code = EnumErrorCode.error;

                    if (jData != null)
                    {
                        // A number with no named enum member still compares unequal to success and
                        // gets the failure alert.
                        code = (EnumErrorCode)CheckData.Check_Int(jData["code"]);
                    }

                    // The script has to run on the UI thread, so the result is marshalled back
                    // here from the pool thread.
                    this.parentForm.InvokeOnUiThreadIfRequired(new Action(delegate
                    {
                        // The data token is serialized to compact JSON text and then wrapped as an
                        // escaped, single-quoted JS string, so the alert receives text, not an
                        // object: data {"a":1} becomes the argument '{"a":1}'.
                        if (code == EnumErrorCode.success)
                            this.parentForm.ExecuteJavascript("ZenvoRio.utils.alert(" + JsonConvert.ToString(JsonConvert.SerializeObject(jData["data"], Formatting.None), '\'') + ");");
                        else
                            this.parentForm.ExecuteJavascript("ZenvoRio.utils.alert('" + Setting.String1 + ".');");
                    }));


                }
                catch (Exception e) { LogHelper.Log("修改密码" + e.ToString()); }
            });
        }
        #endregion

        #region 设置样式
        /// <summary>
        /// Same flow as UpdatePassword, aimed at the style endpoint; failures show the same fixed
        /// text, so the page cannot tell a refusal from a network or parse failure.
        /// </summary>
        public void SetStyleType(string param)
        {
            Task.Run(() =>
            {
                try
                {
                    var url = Config.ServerURL + "/api/admin/setStyle";
                    var httpResult = HttpModule.HttpPost_WithAuth(url, JsonConvert.DeserializeObject(param));
                    JObject jData = null;
                    if (httpResult.StatusCode == HttpStatusCode.OK)
                    {
                        jData = JsonConvert.DeserializeObject(httpResult.Html) as JObject;
                    }

                    EnumErrorCode code = EnumErrorCode.error;

                    if (jData != null)
                    {
                        code = (EnumErrorCode)CheckData.Check_Int(jData["code"]);
                    }

                    this.parentForm.InvokeOnUiThreadIfRequired(new Action(delegate
                    {
                        if (code == EnumErrorCode.success)
                            this.parentForm.ExecuteJavascript("ZenvoRio.utils.alert(" + JsonConvert.ToString(JsonConvert.SerializeObject(jData["data"], Formatting.None), '\'') + ");");
                        else
                            this.parentForm.ExecuteJavascript("ZenvoRio.utils.alert('" + Setting.String1 + ".');");
                    }));


                }
                catch (Exception e) { LogHelper.Log("设置紫色样式" + e.ToString()); }
            });

        }


        #endregion
        #region 修改拼凑
        /// <summary>
        /// Same request, parse and alert steps as above; only the endpoint and the log label
        /// differ.
        /// </summary>
        public void PhotoPatchUpdate(string param)
        {
            Task.Run(() =>
            {
                try
                {
                    var url = Config.ServerURL + "/api/admin/updatePhotoPatch";
                    var httpResult = HttpModule.HttpPost_WithAuth(url, JsonConvert.DeserializeObject(param));
                    JObject jData = null;
                    if (httpResult.StatusCode == HttpStatusCode.OK)
                    {
                        jData = JsonConvert.DeserializeObject(httpResult.Html) as JObject;
                    }

                    EnumErrorCode code = EnumErrorCode.error;

                    if (jData != null)
                    {
                        code = (EnumErrorCode)CheckData.Check_Int(jData["code"]);
                    }

                    this.parentForm.InvokeOnUiThreadIfRequired(new Action(delegate
                    {
                        if (code == EnumErrorCode.success)
                            this.parentForm.ExecuteJavascript("ZenvoRio.utils.alert(" + JsonConvert.ToString(JsonConvert.SerializeObject(jData["data"], Formatting.None), '\'') + ");");
                        else
                            this.parentForm.ExecuteJavascript("ZenvoRio.utils.alert('" + Setting.String1 + ".');");
                    }));


                }
                catch (Exception e) { LogHelper.Log("修改拼凑" + e.ToString()); }
            });
        }
        #endregion

        #region 设置密码
        /// <summary>
        /// Same flow against the password endpoint; param is forwarded without field checks here,
        /// so validation is left to the server.
        /// </summary>
        public void SetPassWord(string param)
        {
            Task.Run(() =>
            {
                try
                {
                    var url = Config.ServerURL + "/api/admin/changeUsrPw";
                    var httpResult = HttpModule.HttpPost_WithAuth(url, JsonConvert.DeserializeObject(param));
                    JObject jData = null;
                    if (httpResult.StatusCode == HttpStatusCode.OK)
                    {
                        jData = JsonConvert.DeserializeObject(httpResult.Html) as JObject;
                    }

                    EnumErrorCode code = EnumErrorCode.error;

                    if (jData != null)
                    {
                        code = (EnumErrorCode)CheckData.Check_Int(jData["code"]);
                    }

                    this.parentForm.InvokeOnUiThreadIfRequired(new Action(delegate
                    {
                        if (code == EnumErrorCode.success)
                            this.parentForm.ExecuteJavascript("ZenvoRio.utils.alert(" + JsonConvert.ToString(JsonConvert.SerializeObject(jData["data"], Formatting.None), '\'') + ");");
                        else
                            this.parentForm.ExecuteJavascript("ZenvoRio.utils.alert('" + Setting.String1 + ".');");
                    }));


                }
                catch (Exception e) { LogHelper.Log("设置密码" + e.ToString()); }
            });
        }
        #endregion
    }
}
