/*
 * Two methods called from page JavaScript handle settings: one checks a robot API key or URL and
 * then saves system settings, the other posts API account details to the server. Each turns the
 * server's JSON reply into an EnumErrorCode. The code stays error unless the HTTP status is OK and
 * the body gives a code. Each then answers the page on the UI thread. Exceptions are caught and
 * logged rather than rethrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Windows.Forms;
using CefSharp;
using CefSharp.WinForms;
using CefSharp.WinForms.Internals;
using LandaTix.Code.Common;
using LandaTix.Code.Enums;
using LandaTix.Code.Models;
using LandaTix.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LandaTix.Code.JSObjects.Main
{
    /// <summary>
    /// 交互类（与js的交互）
    /// </summary>
    public partial class JSMain
    {
        #region setSystemSettings 设置系统设置

        /// <summary>
        /// 设置系统设置
        /// </summary>
        /// <param name="jsarray"></param>
        /// <param name="callback"></param>
        public void setSystemSettings(string jsarray, IJavascriptCallback callback)
        {
            try
            {
                // The same text is parsed twice, as a JArray for saving and as ParamItem entries
                // for the lookups below; a null JArray returns without any callback.
                var jsArray = Newtonsoft.Json.JsonConvert.DeserializeObject<JArray>(jsarray);
                if (jsArray == null)
                {
                    return;
                }
                // Early failure callbacks below send this default error value.
                EnumErrorCode code = EnumErrorCode.error;
                List<ParamItem> param = JsonConvert.DeserializeObject<List<ParamItem>>(jsarray);
                //code-微聊api apikey

                var paramitem = param.Where(it => it.paramname.Equals("apikey")).FirstOrDefault();
                if (paramitem != null)
                {
                    // A value converting to 1 selects the key test; any other value, such as 0,
                    // selects the URL test.
                    bool success = CheckData.Check_Int(paramitem.paramvalue) == 1;
                    if (success)
                    {
                        //robot-微聊api的apikey
                        string robotapikey = (string)param.Where(it => it.paramname.Equals("robotapikey")).FirstOrDefault().paramvalue;
                        if (!RequestCommon.TestTuringRobotApiKey(robotapikey))
                        {
                            // A failed test returns the original payload, the error code and a
                            // resource message, and nothing is saved.
                            callback.ExecuteAsync(jsarray, (int)code, Res.Setting.String42);
                            return;
                        }
                    }
                    else
                    {
                        //robotapiurl-微聊api的robotapiurl
                        string robotapiurl = (string)param.Where(it => it.paramname.Equals("robotapiurl")).FirstOrDefault().paramvalue; ;
                        if (!RequestCommon.TestRobotApiURL(robotapiurl))
                        {
                            callback.ExecuteAsync(jsarray, (int)code, Res.Setting.String43);
                            return;
                        }
                    }
                }

                // The whole array goes to SaveSystemSettings as plain objects, whatever its
                // parameter names.
                HttpResult result = SaveSystemSettings(jsArray.ToObject<List<object>>());
                JObject addmsg = null;
                if (result.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    // A body that is not a JSON object casts to null here, so code stays error.
                    addmsg = JsonConvert.DeserializeObject((string)result.Html) as JObject;
                    if (addmsg != null)
                    {
                        // The reply's "code" field is converted by Check_Int and cast, so a reply
                        // of {"code":0} yields enum value 0.
                        code = (EnumErrorCode)CheckData.Check_Int(addmsg["code"]);
                    }
                }

                parentForm.InvokeOnUiThreadIfRequired(() =>
                {
                    // The page gets back its own payload plus the resulting code.
                    callback.ExecuteAsync(jsarray, (int)code);
                });
            }
            catch (Exception ex)
            {
                LogHelper.Log("设置系统设置执行js失败-异常->" + ex.ToString());
            }
        }
        #endregion

        #region validateApiAccount 验证api账号

        public void validateApiAccount(string param, IJavascriptCallback callback)
        {
            try
            {
                string url = Config.ServerURL + "/msg/apiControl.php?action=setApiAccount";

                // param must be JSON object text; anything else makes JObject.Parse throw, which
                // the catch below logs.
                HttpResult result = HttpModule.HttpPost_WithAuth(url, JObject.Parse(param));
                EnumErrorCode code = EnumErrorCode.error;
                Newtonsoft.Json.Linq.JObject jData = null;
                if (result.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    // Unlike the cast used in setSystemSettings, a non-JSON body throws here.
                    jData = JObject.Parse((string)result.Html);
                    if (jData != null)
                    {
                        code = (EnumErrorCode)CheckData.Check_Int(jData["code"]);
                    }
                }

                parentForm.InvokeOnUiThreadIfRequired(() =>
                {
                    if (code == EnumErrorCode.success)
                    {
                        // On success only the DATA_KEY value is serialized without indentation and
                        // passed to the callback.
                        callback.ExecuteAsync(JsonConvert.SerializeObject(jData["DATA_KEY"], Formatting.None));
                    }
                    else
                    {
                        // On failure the callback is not invoked; the page's fn_SetWxName is
                        // called with a resource string instead.
                        parentForm.ExecuteJavascript("JSManage.fn_SetWxName('" + Res.Setting.String1 + "');");
                    }
                });
            }
            catch (Exception ex)
            {
                LogHelper.Log("验证api账号-异常->" + ex.ToString());
            }
        }
        #endregion
    }
}
