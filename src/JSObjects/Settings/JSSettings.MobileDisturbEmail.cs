/*
 * Four handlers each post a settings change to a server endpoint built from Config.ServerURL plus
 * a configured path, on a background task, and report the result to the hosted page by running
 * script on parentForm. All four follow the same steps: the JSON reply is parsed only when the
 * HTTP status is 200, a result code is read from it (defaulting to error), and the matching script
 * is run on the UI thread. Exceptions inside a task are logged and not rethrown. EncodeForScript
 * escapes server error text before it is spliced into script.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Forms;
using LandaTix.Code.Common;
using LandaTix.Forms;
using LandaTix.Res;
using CefSharp;
using CefSharp.WinForms;
using CefSharp.WinForms.Internals;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using LandaTix.Code.Enums;
using System.Net;


namespace LandaTix.Code.JSObjects.Settings
{
    public partial class JSSettings
    {
        /// <summary>
        /// 修改手机号码
        /// </summary>
        /// <param name="param"></param>
        public void ModifyMobil(string param)
        {
            // The work runs on a thread-pool task, so the caller returns at once. The page learns
            // the outcome only through the script run in the UI-thread callback below.
            Task.Factory.StartNew(() =>
            {
                try
                {
                    string url = Config.ServerURL + app3.Default.Request_head;

                    // The param string is posted as received. The other three handlers deserialize
                    // it into an object first.
                    HttpResult hr = HttpModule.HttpPost_WithAuth(url, param);

                    // Only a 200 status leads to parsing. Any other status leaves resultJson null,
                    // so code stays error and the else branch runs.
                    bool isSuccess = hr.StatusCode == HttpStatusCode.OK;
                    JObject resultJson = null;

                    if (isSuccess)
                    {
                        // The "as" cast gives null when the body is valid JSON but not an object,
                        // such as an array. A malformed body throws instead and ends in the catch
                        // below.
                        resultJson = JsonConvert.DeserializeObject(hr.Html) as JObject;
                    }

                    // Error is the default so that non-200 replies and non-object bodies take the
                    // failure branch without special handling.
                    EnumErrorCode code = EnumErrorCode.error;

                    if (resultJson != null)
                    {
                        // Any integer is cast into the enum. Only success and batchsend_no_data
                        // get their own branches; every other value falls to the generic error
                        // message.
                        code = (EnumErrorCode)(CheckData.Check_Int(resultJson[Setting.MODIFY_MOBIL_RESULT_CODE]));

                    }
                    // ExecuteJavascript drives the browser control, so the call is marshalled from
                    // the task thread to the UI thread.
                    parentForm.InvokeOnUiThreadIfRequired(() =>
                    {

                        if (code == EnumErrorCode.success)
                        {
                            // On success the page receives the RefreshFriendJS snippet between the
                            // S1 and S3 fragments.
                            parentForm.ExecuteJavascript(Setting.JS_MODIFY_MOBIL_S1 + CommonString.RefreshFriendJS + Setting.JS_MODIFY_MOBIL_S3);
                        }
                        else if (code == EnumErrorCode.batchsend_no_data)
                        {
                            //使用方效验成功，但在中台匹配不到效验成功
                            parentForm.ExecuteJavascript(Setting.JS_MODIFY_MOBIL_S1 + Setting.ErrorCode_401 + Setting.JS_MODIFY_MOBIL_S3);
                        }
                        else
                        {
                            // The server's error text is escaped before being spliced in. When the
                            // reply was not a 200 object, resultJson is null, EncodeForScript
                            // returns an empty string, and the page gets the generic error with no
                            // detail.
                            parentForm.ExecuteJavascript(Setting.JS_MODIFY_MOBIL_S1 + Setting.Error + Setting.JS_MODIFY_MOBIL_S2 + EncodeForScript(resultJson == null ? null : resultJson[Setting.MODIFY_MOBIL_ERROR]) + Setting.JS_MODIFY_MOBIL_S3);
                        }
                    });
                }
                catch (Exception ex)
                {
                    // Anything thrown before the UI dispatch, such as a malformed reply, is only
                    // logged. No script runs, so the page receives no response at all.
                    LogHelper.Log(Setting.NotifyMessage_S11 + ex.ToString());
                }
            });
        }

        /// <summary>
        /// 修改密码
        /// </summary>
        /// <param name="param"></param>
        public void ModifyPassword(string param)
        {
            Task.Factory.StartNew(() =>
            {
                try
                {
                    string url = Config.ServerURL + app3.Default.Update_Passwd;

                    // The param is parsed into an object before posting, so an invalid JSON string
                    // throws here and is only logged.
                    HttpResult hr = HttpModule.HttpPost_WithAuth(url, JsonConvert.DeserializeObject(param));

                    bool isSuccess = hr.StatusCode == HttpStatusCode.OK;
                    JObject resultJson = null;

                    if (isSuccess)
                    {
                        resultJson = JsonConvert.DeserializeObject(hr.Html) as JObject;
                    }

                    EnumErrorCode code = EnumErrorCode.error;

                    if (resultJson != null)
                    {
                        // The result code is read with the same MODIFY_MOBIL_RESULT_CODE key that
                        // all four handlers use.
                        code = (EnumErrorCode)(CheckData.Check_Int(resultJson[Setting.MODIFY_MOBIL_RESULT_CODE]));

                    }
                    parentForm.InvokeOnUiThreadIfRequired(() =>
                    {

                        // This handler has just two outcomes: batchsend_no_data and every other
                        // failure share one message, and no server error text is shown.
                        if (code == EnumErrorCode.success)
                        {
                            parentForm.ExecuteJavascript(Setting.JS_MODIFY_PASSWORD_S1 + Setting.JS_MODIFY_PASSWORD_S3);
                        }
                        else
                        {
                            parentForm.ExecuteJavascript(Setting.JS_SETTING_S1 + Res.Setting.String52 + Setting.JS_SETTING_S3);
                        }
                    });
                }
                catch (Exception ex)
                {
                    LogHelper.Log(Setting.NotifyMessage_S12 + ex.ToString());
                }
            });
        }


        /// <summary>
        /// 修改消息免打扰
        /// </summary>
        /// <param name="param"></param>
        public void ModifyDisturb(string param)
        {
            Task.Factory.StartNew(() =>
            {
                try
                {
                    string url = Config.ServerURL + app3.Default.Update_Disturb;

                    // As with the password call, the param must be valid JSON or the request is
                    // never sent.
                    HttpResult hr = HttpModule.HttpPost_WithAuth(url, JsonConvert.DeserializeObject(param));

                    bool isSuccess = hr.StatusCode == HttpStatusCode.OK;
                    JObject resultJson = null;

                    if (isSuccess)
                    {
                        resultJson = JsonConvert.DeserializeObject(hr.Html) as JObject;
                    }

                    EnumErrorCode code = EnumErrorCode.error;

                    if (resultJson != null)
                    {
                        code = (EnumErrorCode)(CheckData.Check_Int(resultJson[Setting.MODIFY_MOBIL_RESULT_CODE]));

                    }
                    parentForm.InvokeOnUiThreadIfRequired(() =>
                    {

                        if (code == EnumErrorCode.success)
                        {
                            // On success only the opening and closing fragments are run, with no
                            // message between them.
                            parentForm.ExecuteJavascript(Setting.JS_SETTING_S1 + Setting.JS_SETTING_S3);
                        }
                        else if (code == EnumErrorCode.batchsend_no_data)
                        {
                            //使用方效验成功，但在中台匹配不到效验成功
                            parentForm.ExecuteJavascript(Setting.JS_SETTING_S1 + Res.Public.String47 + Setting.JS_SETTING_S2);
                        }
                        else
                        {
                            // Non-200 replies, non-object bodies and unrecognised codes all end
                            // here with the same message.
                            parentForm.ExecuteJavascript(Setting.JS_SETTING_S1 + Res.Setting.String52 + Setting.JS_SETTING_S3);
                        }
                    });
                }
                catch (Exception ex)
                {
                    LogHelper.Log(Setting.NotifyMessage_S13 + ex.ToString());
                }
            });
        }

        /// <summary>
        /// 绑定邮箱
        /// </summary>
        /// <param name="param"></param>
        public void BindingEmail(string param)
        {
            Task.Factory.StartNew(() =>
            {
                try
                {
                    string url = Config.ServerURL + app3.Default.Update_Email;

                    HttpResult hr = HttpModule.HttpPost_WithAuth(url, JsonConvert.DeserializeObject(param));

                    bool isSuccess = hr.StatusCode == HttpStatusCode.OK;
                    JObject resultJson = null;

                    if (isSuccess)
                    {
                        resultJson = JsonConvert.DeserializeObject(hr.Html) as JObject;
                    }

                    EnumErrorCode code = EnumErrorCode.error;

                    if (resultJson != null)
                    {
                        code = (EnumErrorCode)(CheckData.Check_Int(resultJson[Setting.MODIFY_MOBIL_RESULT_CODE]));

                    }
                    parentForm.InvokeOnUiThreadIfRequired(() =>
                    {

                        if (code == EnumErrorCode.success)
                        {
                            // The success message is Res.Public.String47, the same text that
                            // ModifyDisturb shows for batchsend_no_data.
                            parentForm.ExecuteJavascript(Setting.JS_SETTING_S1 + Res.Public.String47 + Setting.JS_SETTING_S3);
                        }
                        else if (code == EnumErrorCode.batchsend_no_data)
                        {
                            //使用方效验成功，但在中台匹配不到效验成功
                            parentForm.ExecuteJavascript(Setting.JS_SETTING_S1 + Res.Setting.String52 + Setting.JS_SETTING_S3);
                        }
                        else
                        {
                            // The server's error text is appended after S2. When resultJson is
                            // null it encodes to an empty string.
                            parentForm.ExecuteJavascript(Setting.JS_SETTING_S1 + Res.Setting.String52 + Setting.JS_SETTING_S2 + EncodeForScript(resultJson == null ? null : resultJson[Setting.MODIFY_MOBIL_ERROR]) + Setting.JS_SETTING_S3);
                        }
                    });
                }
                catch (Exception ex)
                {
                    LogHelper.Log(Setting.NotifyMessage_S14 + ex.ToString());
                }
            });
        }

        /// <summary>
        /// Turns a JSON token into escaped text for use inside a script string, or into an empty
        /// string when the token is null.
        /// </summary>
        private static string EncodeForScript(JToken token)
        {
            if (token == null)
            {
                return string.Empty;
            }
            string quoted = JsonConvert.ToString(token.ToString(), '"', StringEscapeHandling.EscapeHtml);
            return quoted.Substring(1, quoted.Length - 2);
        }
    }
}
