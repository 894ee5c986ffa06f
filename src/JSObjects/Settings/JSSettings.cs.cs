/*
 * Handles password change and reset requests from the embedded page. Each public method takes a
 * JSON string and posts it with authentication on a background task. It then reads the numeric
 * code from the server's JSON reply and, on the UI thread, calls back into the page's script:
 * _m.rs with the reply's data on success, or _m.rsb otherwise. Both methods return at once, so
 * their result reaches the page only through that script callback, and exceptions caught on the
 * background task are only logged.
 */
using CefSharp.WinForms.Internals;
using LandaTix.Code.Common;
using LandaTix.Code.Enums;
using LandaTix.Forms;
using LandaTix.Res;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Net;
using System.Threading.Tasks;

namespace LandaTix.Code.JSObjects.Settings
{
    public partial class JSSettings
    {
        /// <summary>
        /// 修改账户密码
        /// </summary>
        /// <param name="param">json: uid,oldPassword,newPassword</param>
        public void ChangePassword(string param)
        {
            // Runs off the calling thread so the HTTP round trip does not block the caller; the
            // method returns before the request completes.
            Task.Run(() =>
            {
                string Url;
                HttpResult http;

                try
                {
                    Url = Config.ServerURL + Config.Setting_ChangePassword;

                    //发送
                    http = HttpModule.HttpPost_WithAuth(Url, JsonConvert.DeserializeObject(param));

                    // Starts as error, so a non-OK status, or a body that does not deserialize to
                    // a JSON object, ends in the failure callback.
                    EnumErrorCode code = EnumErrorCode.error;
                    JObject jData = null;

                    if (http.StatusCode == HttpStatusCode.OK)
                    {
                        jData = JsonConvert.DeserializeObject(http.Html) as JObject;

                        if (jData != null)
                        {
                            // The code field is converted by CheckData.Check_Int and cast to
                            // EnumErrorCode; only a value equal to EnumErrorCode.success leads to
                            // the success branch.
                            code = (EnumErrorCode)CheckData.Check_Int(jData[Config.Key_MXResponse_code]);
                        }
                    }

                    // Script execution is marshalled to the form's UI thread. Because code can
                    // only be success when jData was parsed, jData is non-null whenever the
                    // success branch reads it.
                    this.parentForm.InvokeOnUiThreadIfRequired(() =>
                    {
                        bool success = code == EnumErrorCode.success;

                        if (success)
                        {
                            // The data field is serialized back to compact JSON and inlined as the
                            // second argument, so the page receives it as a JavaScript literal.
                            this.parentForm.ExecuteJavascript("_m.rs('" + Setting.String1 + "'," + JsonConvert.SerializeObject(jData[Config.Key_MXResponse_data], Formatting.None) + ");");
                        }
                        else
                            this.parentForm.ExecuteJavascript("_m.rsb('" + Setting.String1 + "');");
                    });
                }
                catch (Exception ex)
                {
                    LogHelper.Log("修改密码失败 " + ex.ToString());
                }
            });
        }

        /// <summary>
        /// 修改账户密码
        /// </summary>
        /// <param name="param">json: uid,newPassword</param>
        public void ResetPassword(string param)
        {
            Task.Run(() =>
            {
                string Url;
                HttpResult http;

                try
                {
                    Url = Config.ServerURL + Config.Setting_ResetPassword;

                    //发送
                    http = HttpModule.HttpPost_WithAuth(Url, JsonConvert.DeserializeObject(param));

                    EnumErrorCode code = EnumErrorCode.error;
                    JObject jData = null;

                    if (http.StatusCode == HttpStatusCode.OK)
                    {
                        jData = JsonConvert.DeserializeObject(http.Html) as JObject;

                        if (jData != null)
                        {
                            code = (EnumErrorCode)CheckData.Check_Int(jData[Config.Key_MXResponse_code]);
                        }
                    }

                    // Same flow as ChangePassword; only the endpoint and the label given to _m.rs
                    // on success differ.
                    this.parentForm.InvokeOnUiThreadIfRequired(() =>
                    {
                        bool success = code == EnumErrorCode.success;

                        if (success)
                        {
                            this.parentForm.ExecuteJavascript("_m.rs('" + Setting.String2 + "'," + JsonConvert.SerializeObject(jData[Config.Key_MXResponse_data], Formatting.None) + ");");
                        }
                        else
                            this.parentForm.ExecuteJavascript("_m.rsb('" + Setting.String1 + "');");
                    });
                }
                catch (Exception ex)
                {
                    LogHelper.Log("修改密码失败 " + ex.ToString());
                }
            });
        }
    }
}
