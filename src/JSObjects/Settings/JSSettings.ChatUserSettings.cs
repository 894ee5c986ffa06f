/*
 * Reads and saves the user's chat settings on the server for the settings page. Each method starts
 * a background task that posts with auth to a /Chat/ endpoint. The task checks for HTTP 200 and
 * for a body code equal to EnumErrorCode.success, then marshals back to the settings window thread
 * to answer the page. Both methods return null at once, so the answer arrives only later through a
 * script or a callback. Exceptions inside the task are logged and swallowed.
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
    public partial class JSSettings
    {

        public string SaveUserSetting(string json, string callback)
        {
            try
            {
                // The work runs on the thread pool so the page call returns without waiting. The
                // outer try covers only the scheduling.
                System.Threading.Tasks.Task.Run(() =>
                {
                    try
                    {
                        string saveUrl = Config.ServerURL + "/Chat/SaveUserSetting";
                        // The page's json is deserialized before posting. Invalid json throws here
                        // and is logged, and the page gets no reply.
                        HttpResult result = HttpModule.HttpPost_WithAuth(saveUrl, JsonConvert.DeserializeObject(json));

                        bool success = false;
                        JObject jData = null;
                        if (result.StatusCode == System.Net.HttpStatusCode.OK)
                        {
                            // The "as JObject" cast leaves jData null when the body is JSON but
                            // not an object, and that counts as failure below.
                            jData = JsonConvert.DeserializeObject(result.Html) as JObject;
                        }

                        if (jData != null)
                        {
                            EnumErrorCode code = (EnumErrorCode)(CheckData.Check_Int(jData[Strings.sCode]));
                            if (code == EnumErrorCode.success)
                            {
                                success = true;
                            }
                        }

                        this.parentForm.InvokeOnUiThreadIfRequired(() =>
                        {
                            if (success)
                            {
                                // The data is reserialized compactly, then JsonConvert.ToString
                                // wraps it as a single-quoted JavaScript string. The callback
                                // therefore receives text, not an object: data {"a":1} runs
                                // cb('{"a":1}').
                                this.parentForm.ExecuteJavascript(callback + "(" + JsonConvert.ToString(JsonConvert.SerializeObject(jData["data"], Newtonsoft.Json.Formatting.None), '\'') + ")");
                            }
                            else
                            {
                                // A non-200 reply, an unparsable body or a code other than success
                                // all show the Setting.String52 alert, and the callback is not
                                // run.
                                this.parentForm.ExecuteJavascript("alert('" + Setting.String52 + "')");
                            }
                        });
                    }
                    catch (System.Exception ex)
                    {
                        LogHelper.Log("[SaveUserSetting] " + ex.ToString());
                    }
                });
            }
            catch (System.Exception ex)
            {
                LogHelper.Log("[SaveUserSetting] " + ex.ToString());
            }

            return null;

        }

        public string GetSettings(IJavascriptCallback callback)
        {
            //云端查询设置
            try
            {
                System.Threading.Tasks.Task.Run(() =>
                {
                    try
                    {
                        string url = Config.ServerURL + "/Chat/GetUserSettings";
                        HttpResult result = HttpModule.HttpPost_WithAuth(url, null);

                        // Starts at error, so a non-200 reply or an empty body is reported as
                        // error.
                        EnumErrorCode code = EnumErrorCode.error;
                        JObject jData = null;
                        if (result.StatusCode == System.Net.HttpStatusCode.OK)
                        {
                            // JObject.Parse throws on a body that is not an object. The exception
                            // is logged and the callback never runs.
                            jData = (JObject)JObject.Parse(result.Html);
                        }

                        if (jData != null)
                        {
                            code = (EnumErrorCode)(CheckData.Check_Int(jData["code"]));
                        }

                        this.parentForm.InvokeOnUiThreadIfRequired(() =>
                        {
                            // Whenever the task gets this far, the page receives
                            // {"Data":...,"Code":n}, where n is the EnumErrorCode value. On
                            // failure Data can be null, so the page must check Code.
                            callback.ExecuteAsync(JsonConvert.SerializeObject(new { Data = jData, Code = (int)code }, Newtonsoft.Json.Formatting.None));
                        });
                    }
                    catch (System.Exception ex)
                    {
                        LogHelper.Log("[GetSettings] " + ex.ToString());
                    }
                });
            }
            catch (System.Exception ex)
            {
                LogHelper.Log("[GetSettings] " + ex.ToString());
            }

            return null;
        }

    }
}
