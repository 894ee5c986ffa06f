/*
 * Two methods, called from page script, send settings requests to the server on background threads
 * and report the outcome back to the page. Each posts a JSON body with authentication to a
 * setting.ashx action and reads the reply's "ret" field as an error code. It then switches to
 * parentForm's UI thread to either call back into the page or show an alert. Exceptions thrown on
 * the worker thread are only logged.
 */
using System;
using System.Net;
using System.Windows.Forms;
using CefSharp;
using CefSharp.WinForms.Internals;
using LandaTix.Code.Common;
using LandaTix.Code.Enums;
using LandaTix.Forms;
using LandaTix.Res;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LandaTix.Code.JSObjects.Settings
{
    public partial class JSSettings
    {
        public void SendCode(string param, IJavascriptCallback callback)
        {
            // The HTTP call runs off the UI thread, and IsBackground keeps the thread from holding
            // the process open at exit.
            new System.Threading.Thread(() => {
                try
                {
                    string url = Config.ServerURL + "/chatmobileapi/setting.ashx?action=GetCode";
                    var result = HttpModule.HttpPost_WithAuth(url, JObject.Parse(param));
                    // Starts as error, so a non-200 reply or a missing body ends in the alert
                    // branch.
                    var code = EnumErrorCode.error;
                    JObject jData = null;
                    if (result.StatusCode == HttpStatusCode.OK)
                    {
                        jData = JObject.Parse(result.Html);
                    }
                    bool isValid = jData != null;
                    if (isValid)
                    {
                        code = (EnumErrorCode)CheckData.Check_Int(jData["ret"]);
                    }
                    //查询结果
                    parentForm.InvokeOnUiThreadIfRequired(() =>
                    {
                        // On success the page callback runs with no arguments; any other code
                        // shows the fixed Setting.String7 message.
                        if (code == EnumErrorCode.success) {
                            callback.ExecuteAsync();
                        }
                        else {
                            parentForm.ExecuteJavascript("alert('" + Setting.String7 + "')");
                        }
                    });
                }
                catch (System.Exception e)
                {
                    LogHelper.Log("resource " + e.ToString());
                }
            })
            { IsBackground = true }.Start();
        }

        public void SaveSetting(string json, string callback)
        {
            new System.Threading.Thread(() => {
                try
                {
                    var success = false;
                    var errmsg = string.Empty;
                    string url = Config.ServerURL + "/chatmobileapi/setting.ashx?action=UpdateSetting";
                    var result = HttpModule.HttpPost_WithAuth(url, JsonConvert.DeserializeObject(json));
                    JObject jData = null;
                    if (result.StatusCode == HttpStatusCode.OK)
                    {
                        // The "as JObject" cast leaves jData null when the reply is valid JSON but
                        // not an object, so an array reply falls through to the generic message.
                        jData = JsonConvert.DeserializeObject(result.Html) as JObject;
                    }
                    bool isValid = jData != null;
                    if (isValid)
                    {
                        var code = (EnumErrorCode)CheckData.Check_Int(jData["ret"]);
                        if (code == EnumErrorCode.success)
                        {
                            success = true;
                        }
                        else
                        {
                            errmsg = CheckData.Check_String(jData["errmsg"]);
                        }
                    }
                    //查询结果
                    parentForm.InvokeOnUiThreadIfRequired(() =>
                    {
                        if (success) {
                            // The data is serialized to JSON text, then quoted as a single-quoted
                            // JS string literal, so the page function gets a string. For example,
                            // data {"a":1} becomes callback('{"a":1}').
                            parentForm.ExecuteJavascript(callback + "(" + JsonConvert.ToString(JsonConvert.SerializeObject(jData["data"], Formatting.None), '\'') + ")");
                        }
                        else if (!string.IsNullOrEmpty(errmsg) && string.Compare(errmsg, "0") != 0) {
                            parentForm.ExecuteJavascript("alert(" + JsonConvert.ToString(errmsg, '\'') + ")");
                        }
                        else {
                            parentForm.ExecuteJavascript("alert('" + Setting.String52 + "')");
                        }
                    });
                }
                catch (System.Exception e)
                {
                    LogHelper.Log("resource " + e.ToString());
                }
            })
            { IsBackground = true }.Start();
        }
    }
}
