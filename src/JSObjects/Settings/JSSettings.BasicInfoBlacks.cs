/*
 * Settings-page calls that save profile data and a password, and that read and delete blacklist
 * entries. Each is an async void method that awaits Task.Run, posts to a /User endpoint with auth,
 * checks the reply's code against EnumErrorCode.success and reports back on the UI thread.
 * Failures usually reach the page as an object with success:false, code:-1 and a resource message.
 * BatchDelBlacksAsync instead forwards the server's own code and message when the HTTP call itself
 * succeeded. Exceptions inside the task are caught and logged. The first three methods take a
 * JavaScript function name as callback, and GetBlacks takes a CefSharp callback object.
 */
using System;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using LandaTix.Code.Common;
using LandaTix.Forms;
using CefSharp;
using CefSharp.WinForms;
using CefSharp.WinForms.Internals;
using LandaTix.Code.Enums;
using Dapper;
using System.Net;
using System.Windows.Forms;

namespace LandaTix.Code.JSObjects.Settings
{
    public partial class JSSettings
    {
        #region 保存个人资料
        /// <summary>
        /// Because the method is async void, the caller gets no task to wait on, and control
        /// returns to it at the first await.
        /// </summary>
        public async void AddBasicInfo(string json, string callback)
        {
            await Task.Run(() =>
            {
                try
                {
                    JObject jData = null;

                    string url = Config.ServerURL + "/User/AddBasicInfo";
                    HttpResult result = HttpModule.HttpPost_WithAuth(url, JsonConvert.DeserializeObject(json));
                    bool success = false;
                    if (result.StatusCode == HttpStatusCode.OK)
                    {
                        jData = JsonConvert.DeserializeObject(result.Html) as JObject;

                        // The null check short-circuits, so a body that is not an object counts as
                        // failure without reading code.
                        success = jData != null && (EnumErrorCode)CheckData.Check_Int(jData["code"]) == EnumErrorCode.success;
                    }

                    this.parentForm.InvokeOnUiThreadIfRequired(() =>
                    {
                        if (success)
                        {
                            // On success the page gets callback(<data as JSON>); the failure
                            // object below carries String52 inside double quotes.
                            this.parentForm.ExecuteJavascript(callback + "(" + JsonConvert.SerializeObject(jData["data"], Newtonsoft.Json.Formatting.None) + ");");
                        }
                        else
                        {
                            this.parentForm.ExecuteJavascript(callback + "({success:false,code:-1,message:\"" + LandaTix.Res.Setting.String52 + "\"});");
                        }
                    });
                }
                catch (Exception e)
                {
                    LogHelper.Log("/User/AddBasicInfo\r\n" + e.ToString());
                }
            });


        }
        #endregion
        #region 保存密码
        public async void AddPassword(string json, string callback)
        {
            await Task.Run(() =>
            {
                try
                {
                    // When deserialization gives null or the object has no password key, the
                    // method returns with no request and no callback.
                    var data = JsonConvert.DeserializeObject<JObject>(json);
                    if (data == null || data["password"] == null)
                    {
                        return;
                    }


                    string url = Config.ServerURL + "/User/AddPassword";
                    HttpResult result = HttpModule.HttpPost_WithAuth(url, data);
                    bool success = false;
                    JObject jData = null;
                    if (result.StatusCode == HttpStatusCode.OK)
                    {
                        jData = JsonConvert.DeserializeObject(result.Html) as JObject;
                        if (jData != null)
                        {
                            EnumErrorCode err = (EnumErrorCode)CheckData.Check_Int(jData["code"]);
                            success = err == EnumErrorCode.success;
                        }
                    }

                    this.parentForm.InvokeOnUiThreadIfRequired(() =>
                    {
                        if (success)
                        {
                            // On success the callback gets the request object that was sent, not
                            // the server reply; JObject.ToString writes it as indented JSON.
                            this.parentForm.ExecuteJavascript(callback + "(" + data + ");");
                        }
                        else
                        {
                            this.parentForm.ExecuteJavascript(callback + "({success:false,code:-1,message:\"" + LandaTix.Res.Setting.String52 + "\"});");
                        }
                    });

                }
                catch (Exception e)
                {
                    LogHelper.Log("/User/AddPassword\r\n" + e.ToString());
                }
            });
        }
        #endregion
        #region 删除黑名单
        /// <summary>
        /// 删除黑名单
        /// </summary>
        public async void BatchDelBlacksAsync(string json, string callback)
        {
            await Task.Run(() =>
            {
                try
                {
                    string url = Config.ServerURL + "/User/BatchDelBlacks";
                    // json is posted as the raw string, not as a parsed object.
                    HttpResult result = HttpModule.HttpPost_WithAuth(url, json);
                    // A non-200 reply is answered at once with the generic failure, before any
                    // parsing.
                    if(result.StatusCode!=HttpStatusCode.OK)
                    {
                        this.parentForm.InvokeOnUiThreadIfRequired(() =>
                        {
                            this.parentForm.ExecuteJavascript(callback + "({success:false,code:-1,message:\"" + LandaTix.Res.Setting.String52 + "\"});");
                        });
                        return;
                    }

                    // A body that is valid JSON but not an object gives null here, so reading code
                    // throws; the catch logs the request json and the page gets no answer.
                    JObject jData = JsonConvert.DeserializeObject(result.Html) as JObject;
                    EnumErrorCode err = (EnumErrorCode)CheckData.Check_Int(jData["code"]);
                    if (err == EnumErrorCode.success)
                    {
                        this.parentForm.InvokeOnUiThreadIfRequired(() =>
                        {
                            this.parentForm.ExecuteJavascript(callback + "({success:true});");
                        });
                    }
                    else
                    {
                        this.parentForm.InvokeOnUiThreadIfRequired(() =>
                         {
                             // Forwards the server's code as JSON and its message through
                             // JsonConvert.ToString, which quotes and escapes it; for example,
                             // code 5 with message x gives
                             // callback({success:false,code:5,message:"x"}).
                             this.parentForm.ExecuteJavascript(callback + "({success:false,code:" + JsonConvert.SerializeObject(jData["code"], Newtonsoft.Json.Formatting.None) + ",message:" + JsonConvert.ToString(Convert.ToString(jData["message"])) + "});");
                         });
                    }

                }
                catch (Exception e)
                {
                    // The log entry includes the full endpoint, the exception and the raw request
                    // json.
                    LogHelper.Log(Config.ServerURL + "/User/BatchDelBlacks\r\n" + e.ToString() + "\r\n" + json);
                    
                }
            });


        }
        #endregion
        #region 获取黑名单
        /// <summary>
        /// 获取黑名单
        /// </summary>
        public async void GetBlacks(string json, IJavascriptCallback callback)
        {
            // Answers through the CefSharp callback object, and it answers in both cases whenever
            // the task runs without throwing.
            await Task.Run(() =>
            {
                try
                {
                    bool success = false;
                    JObject jData = null;

                    string url = Config.ServerURL + "/User/GetBlacks";
                    HttpResult result = HttpModule.HttpPost_WithAuth(url, json);
                    if (result.StatusCode == HttpStatusCode.OK)
                    {
                        jData = JsonConvert.DeserializeObject(result.Html) as JObject;
                        if (jData != null)
                        {
                            EnumErrorCode err =(EnumErrorCode)  CheckData.Check_Int(jData["code"]);
                            success = err == EnumErrorCode.success;
                        }
                    }

                    this.parentForm.InvokeOnUiThreadIfRequired(() =>
                    {
                        if (success)
                        {
                            // Success passes only the data member, while failure passes an
                            // anonymous object serialized as
                            // {"success":false,"code":-1,"message":...} with Res.Setting.String1,
                            // so the page has to tell the two shapes apart.
                            callback.ExecuteAsync(JsonConvert.SerializeObject(jData["data"], Newtonsoft.Json.Formatting.None));
                        }
                        else
                        {
                            callback.ExecuteAsync(JsonConvert.SerializeObject(new { success = false, code = -1, message = LandaTix.Res.Setting.String1 }, Newtonsoft.Json.Formatting.None));
                        }
                    });
                }
                catch (Exception e)
                {
                    LogHelper.Log(Config.ServerURL + "/User/GetBlacks\r\n" + e.ToString() + "\r\n" + json);
                    
                }
            });


        }
        #endregion
    }
}
