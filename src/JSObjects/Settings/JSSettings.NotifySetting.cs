/*
 * Reads and writes the account's notification settings. Both methods run the whole request inside
 * InvokeOnUiThreadIfRequired, so the HTTP call happens on the form's UI thread, and the inner
 * invoke then runs inline there. Success means HTTP 200, a JSON object body and code equal to
 * EnumErrorCode.success. The response's data member is serialized, then wrapped again as a
 * single-quoted JavaScript string with HTML-sensitive characters escaped, and passed to callback.
 * Failures show an alert with String52, and exceptions are logged with the endpoint name.
 */
using CefSharp.WinForms.Internals;
using LandaTix.Code.Common;
using LandaTix.Code.Enums;
using LandaTix.Res;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Windows.Forms;

namespace LandaTix.Code.JSObjects.Settings {
    public partial class JSSettings {
        /// <summary>
        /// 获取通知设置
        /// </summary>
        public void GetNotifySetting(string json, string callback) {
            parentForm.InvokeOnUiThreadIfRequired(() => {
                try {
                    bool success = false;
                    JObject jData = null;
                    // The page's JSON is forwarded unchanged as the request body.
                    HttpResult httpResult = HttpModule.HttpPost_WithAuth(Config.ServerURL + "/Account/GetNotifySetting", JsonConvert.DeserializeObject(json));

                    if (httpResult.StatusCode == System.Net.HttpStatusCode.OK) {
                        jData = JsonConvert.DeserializeObject(httpResult.Html) as JObject;
                    }
                    else {
                        jData = null;
                    }

                    bool result = false;
                    if (jData != null) {
                        result = (EnumErrorCode)CheckData.Check_Int(jData["code"]) == EnumErrorCode.success;
                    }

                    if (result) {
                        success = true;
                    }
                    else {
                        success = false;
                    }

                    parentForm.InvokeOnUiThreadIfRequired(() => {
                        if (success) {
                            // Because of the second JsonConvert.ToString, the callback receives
                            // data as a JSON text string that it must parse, not as an object.
                            parentForm.ExecuteJavascript(callback + "(" + JsonConvert.ToString(JsonConvert.SerializeObject(jData["data"], Newtonsoft.Json.Formatting.None), '\'', StringEscapeHandling.EscapeHtml) + ")");
                        }
                        else {
                            parentForm.ExecuteJavascript("alert('" + LandaTix.Res.Setting.String52 + "')");
                        }
                    });
                }
                catch (Exception ex) {
                    LogHelper.Log("Account/GetNotifySetting_JS_Return" + ex.ToString());
                }
            });
        }

        /// <summary>
        /// 设置通知提醒
        /// </summary>
        public void SetNotifySetting(string json, string callback) {
            parentForm.InvokeOnUiThreadIfRequired(() => {
                try {
                    bool success = false;
                    JObject jData = null;
                    // Unlike GetNotifySetting, this builds its own body. A null parse returns
                    // before any request, with nothing sent to the page.
                    JObject jobj = JsonConvert.DeserializeObject<JObject>(json);
                    if (jobj == null) {
                        return;
                    }

                    JObject postData = new JObject();
                    // timestamp is the fixed value 4, both here and inside content.
                    postData["timestamp"] = 4;
                    // sign is the lowercase MD5 hex of Config.AccountID's string form followed by
                    // the setting text. For example, account 12 with setting abc hashes the string
                    // 12abc.
                    postData["sign"] = Encryption.GetMD5(Config.AccountID.ToString() + CheckData.Check_String(jobj["setting"])).ToLower();
                    postData["type"] = CheckData.Check_Int(jobj["type"]);

                    JObject content = new JObject();
                    content["username"] = Config.OperatorID;
                    content["setting"] = CheckData.Check_String(jobj["setting"]);
                    content["timestamp"] = 4;
                    content["content"] = CheckData.Check_String(jobj["content"]);
                    // content is nested as a serialized JSON string rather than an object, so the
                    // server receives it as a single string field.
                    postData["content"] = JsonConvert.SerializeObject(content);

                    HttpResult httpResult = HttpModule.HttpPost_WithAuth(Config.ServerURL + "/Account/SetNotifySetting", postData);

                    if (httpResult.StatusCode == System.Net.HttpStatusCode.OK) {
                        jData = JsonConvert.DeserializeObject(httpResult.Html) as JObject;
                    }
                    else {
                        jData = null;
                    }

                    bool result = false;
                    if (jData != null) {
                        result = (EnumErrorCode)CheckData.Check_Int(jData["code"]) == EnumErrorCode.success;
                    }

                    if (result) {
                        success = true;
                    }
                    else {
                        success = false;
                    }

                    parentForm.InvokeOnUiThreadIfRequired(() => {
                        if (success) {
                            parentForm.ExecuteJavascript(callback + "(" + JsonConvert.ToString(JsonConvert.SerializeObject(jData["data"], Newtonsoft.Json.Formatting.None), '\'', StringEscapeHandling.EscapeHtml) + ")");
                        }
                        else {
                            parentForm.ExecuteJavascript("alert('" + LandaTix.Res.Setting.String52 + "')");
                        }
                    });
                }
                catch (Exception ex) {
                    LogHelper.Log("Account/SetNotifySetting_JS_Return" + ex.ToString());
                }
            });
        }
    }
}
