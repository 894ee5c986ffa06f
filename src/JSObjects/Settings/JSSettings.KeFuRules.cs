/*
 * Lets the embedded page run server requests under /api/WxKeFu/ and receive their outcome as
 * JavaScript callbacks. Each request runs on a Task.Run worker. Most replies pass through
 * parentForm.InvokeAction or InvokeActionWithParam before a callback is triggered. The methods
 * that take a callback name find it with JScript.RetJsCallback and dispose it once it has run. The
 * methods that take an IJavascriptCallback either reply through it or reply under a fixed callback
 * name built by the private Request helpers. Failures get a Result built from EnumErrorCode.error,
 * or are only logged through LogHelper with no reply.
 */
using CefSharp;
using LandaTix.Code.Common;
using LandaTix.Code.Enums;
using LandaTix.Code.General;
using LandaTix.Forms;
using LandaTix.Handler;
using MiChatResources;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Net;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace LandaTix.Code.JSObjects.Settings
{
    public partial class JSSettings
    {
        /// <summary>
        /// Returns as soon as the worker task starts; the page learns the outcome only through the
        /// callback named by callback.
        /// </summary>
        public void wxKeFuUpdCustom(string callback, string json)
        {
            Task.Run(() =>
            {
                try
                {
                    // An empty string or the JSON text null gives a null jData, which is then
                    // posted as the request body.
                    JObject jData = JsonConvert.DeserializeObject<JObject>(json);
                    HttpResult httpResult = HttpModule.HttpPost_WithAuth(Config.ServerURL + "/api/WxKeFu/UpdCustom", jData);
                    // Only a 200 response is read. A null HttpResult or any other status goes to
                    // the error reply in the outer else branch.
                    if (httpResult != null && httpResult.StatusCode == HttpStatusCode.OK)
                    {
                        JObject jDataValue = httpResult.JsonToObject<JObject>();
                        if (jDataValue != null)
                        {
                            // Convert.ToInt32 gives 0 when "code" is missing, so the page then
                            // receives (EnumErrorCode)0. A non-numeric code throws and ends in the
                            // catch below with no reply.
                            EnumErrorCode code = (EnumErrorCode)Convert.ToInt32(jDataValue["code"]);
                            // The code goes to the delegate as its errorCode argument, so the
                            // callback lookup and call run inside the parent form's invoke helper
                            // rather than directly on the worker task.
                            this.parentForm.InvokeActionWithParam<EnumErrorCode>(delegate (EnumErrorCode errorCode)
                            {
                                // A name that no longer maps to a callback yields null, and then
                                // nothing is sent.
                                IJavascriptCallback cb1 = this.parentForm.JScript.RetJsCallback(callback);
                                bool flag2 = cb1 != null;
                                if (flag2)
                                {
                                    Result result = new Result(errorCode);
                                    cb1.ExecuteAsync(result);
                                    // The callback is disposed right after ExecuteAsync is
                                    // started, so each callback name gets at most one reply from
                                    // this method.
                                    cb1.Dispose();
                                }
                            }, code);
                        }
                        else
                        {
                            // This delegate ignores its errorCode argument and always reports
                            // EnumErrorCode.error, because the 200 response had no JSON object to
                            // read.
                            this.parentForm.InvokeActionWithParam<EnumErrorCode>(delegate (EnumErrorCode errorCode)
                            {
                                IJavascriptCallback cb1 = this.parentForm.JScript.RetJsCallback(callback);
                                bool flag2 = cb1 != null;
                                if (flag2)
                                {
                                    Result result = new Result(EnumErrorCode.error);
                                    cb1.ExecuteAsync(result);
                                    cb1.Dispose();
                                }
                            }, EnumErrorCode.error);
                        }
                    }
                    else
                    {
                        // Here the callback is triggered by name directly from the worker task,
                        // without going through the parent form's invoke helper.
                        Result result = new Result(EnumErrorCode.error);
                        this.parentForm.JScript.TriggerJsCallback(callback, result);
                    }
                }
                catch (Exception ex)
                {
                    // An exception from deserializing, posting or converting is only logged under
                    // this tag, and the page receives no callback.
                    LogHelper.SaveLog("wxKeFu/UpdCustom", "error", ex.ToString());
                }
            });
        }

        /// <summary>
        /// Follows the same steps and error replies as wxKeFuUpdCustom, but posts to DelCustom and
        /// logs under its own tag.
        /// </summary>
        public void wxKeFuDelCustom(string callback, string json)
        {
            Task.Run(() =>
            {
                try
                {
                    JObject jData = JsonConvert.DeserializeObject<JObject>(json);
                    HttpResult httpResult = HttpModule.HttpPost_WithAuth(Config.ServerURL + "/api/WxKeFu/DelCustom", jData);
                    if (httpResult != null && httpResult.StatusCode == HttpStatusCode.OK)
                    {
                        JObject jDataValue = httpResult.JsonToObject<JObject>();
                        if (jDataValue != null)
                        {
                            EnumErrorCode code = (EnumErrorCode)Convert.ToInt32(jDataValue["code"]);
                            this.parentForm.InvokeActionWithParam<EnumErrorCode>(delegate (EnumErrorCode errorCode)
                            {
                                IJavascriptCallback cb1 = this.parentForm.JScript.RetJsCallback(callback);
                                bool flag2 = cb1 != null;
                                if (flag2)
                                {
                                    Result result = new Result(errorCode);
                                    cb1.ExecuteAsync(result);
                                    cb1.Dispose();
                                }
                            }, code);
                        }
                        else
                        {
                            this.parentForm.InvokeActionWithParam<EnumErrorCode>(delegate (EnumErrorCode errorCode)
                            {
                                IJavascriptCallback cb1 = this.parentForm.JScript.RetJsCallback(callback);
                                bool flag2 = cb1 != null;
                                if (flag2)
                                {
                                    Result result = new Result(EnumErrorCode.error);
                                    cb1.ExecuteAsync(result);
                                    cb1.Dispose();
                                }
                            }, EnumErrorCode.error);
                        }
                    }
                    else
                    {
                        Result result = new Result(EnumErrorCode.error);
                        this.parentForm.JScript.TriggerJsCallback(callback, result);
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.SaveLog("wxKeFu/DelCustom", "error", ex.ToString());
                }
            });
        }

        /// <summary>
        /// Same reply flow as wxKeFuUpdCustom, but the input goes in the query string with a null
        /// body, and a successful reply also carries the server's "data" as url.
        /// </summary>
        public void wxKeFuQrcode(string callback, string url)
        {
            Task.Run(() =>
            {
                try
                {
                    // A null url is sent as an empty value. EscapeDataString encodes reserved
                    // characters, so "a b&c" becomes "a%20b%26c" and cannot split the query into
                    // extra parameters.
                    HttpResult httpResult = HttpModule.HttpPost_WithAuth(Config.ServerURL + "/api/WxKeFu/Qrcode?url=" + Uri.EscapeDataString(url ?? string.Empty), null);
                    if (httpResult != null && httpResult.StatusCode == HttpStatusCode.OK)
                    {
                        JObject jData = httpResult.JsonToObject<JObject>();
                        if (jData != null)
                        {
                            EnumErrorCode code = (EnumErrorCode)Convert.ToInt32(jData["code"]);
                            this.parentForm.InvokeActionWithParam<EnumErrorCode>(delegate (EnumErrorCode errorCode)
                            {
                                IJavascriptCallback cb1 = this.parentForm.JScript.RetJsCallback(callback);
                                bool flag2 = cb1 != null;
                                if (flag2)
                                {
                                    // "data" is read only when the delegate runs. A response
                                    // without "data" leaves url null.
                                    Result result = new Result(errorCode)
                                    {
                                        url = jData["data"]?.ToString()
                                    };
                                    cb1.ExecuteAsync(result);
                                    cb1.Dispose();
                                }
                            }, code);
                        }
                        else
                        {
                            this.parentForm.InvokeActionWithParam<EnumErrorCode>(delegate (EnumErrorCode errorCode)
                            {
                                IJavascriptCallback cb1 = this.parentForm.JScript.RetJsCallback(callback);
                                bool flag2 = cb1 != null;
                                if (flag2)
                                {
                                    Result result = new Result(EnumErrorCode.error);
                                    cb1.ExecuteAsync(result);
                                    cb1.Dispose();
                                }
                            }, EnumErrorCode.error);
                        }
                    }
                    else
                    {
                        Result result = new Result(EnumErrorCode.error);
                        this.parentForm.JScript.TriggerJsCallback(callback, result);
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.SaveLog("wxKeFu/Qrcode", "error", ex.ToString());
                }
            });
        }

        /// <summary>
        /// Runs on the calling thread with no worker task, and returns nothing to the page.
        /// </summary>
        public void wxKeFuDownLoad(string json)
        {
            try
            {
                // Input of the JSON text null gives a null jObj, and nothing happens.
                JObject jObj = JsonConvert.DeserializeObject<JObject>(json);
                if (jObj != null)
                {
                    // The int casts on width and height throw when either key is missing or null.
                    // The catch below then logs it, and no dialog is shown.
                    string url = (string)jObj["url"];
                    int width = (int)jObj["width"];
                    int height = (int)jObj["height"];
                    // The dialog is built inside the parent form's invoke helper and is shown
                    // modally with the parent form as its center.
                    this.parentForm.InvokeAction(delegate
                    {
                        FSaveQRCode saveQRCode = new FSaveQRCode(url, width, height);
                        saveQRCode.StartPosition = FormStartPosition.CenterParent;
                        saveQRCode.ShowDialog();
                    });
                }
            }
            catch (Exception ex)
            {
                LogHelper.SaveLog("wxKeFu/DownLoad", "error", ex.ToString());
            }
        }

        /// <summary>
        /// jscb is only checked with CanExecute, and param only for blank text. Neither is passed
        /// on.
        /// </summary>
        public void wxKeFuGetParameters(IJavascriptCallback jscb, string param)
        {
            bool flag = !jscb.CanExecute;
            if (flag)
            {
                return;
            }
            bool check = string.IsNullOrWhiteSpace(param);
            if (check)
            {
                return;
            }
            // RequestParameters replies through the fixed name "wxKeFuGetParameters", not through
            // jscb. A page must listen under that name to get the result.
            Task.Run(delegate ()
            {
                this.RequestParameters();
            });
        }

        /// <summary>
        /// Same guard as wxKeFuGetParameters. The reply goes out under the name
        /// "wxKeFuLoadAutoReplyRule" from RequestAutoReplyRules.
        /// </summary>
        public void wxKeFuLoadAutoReplyRule(IJavascriptCallback jscb, string param)
        {
            bool flag = !jscb.CanExecute;
            if (!flag)
            {
                bool check = string.IsNullOrWhiteSpace(param);
                if (!check)
                {
                    Task.Run(delegate ()
                    {
                        this.RequestAutoReplyRules();
                    });
                }
            }
        }

        /// <summary>
        /// Same guard again. The reply goes out under the name "wxKeFuGetRuleModel" from
        /// RequestRuleModel.
        /// </summary>
        public void wxKeFuGetRuleModel(IJavascriptCallback jscb, string param)
        {
            bool flag2 = !jscb.CanExecute;
            if (!flag2)
            {
                bool flag = string.IsNullOrWhiteSpace(param);
                if (!flag)
                {
                    Task.Run(delegate ()
                    {
                        this.RequestRuleModel();
                    });
                }
            }
        }

        /// <summary>
        /// Unlike the name-based methods, this one posts param as the JSON body and answers through
        /// the passed jscb itself.
        /// </summary>
        public void wxKeFuUpAutoReplyRule(IJavascriptCallback jscb, string param)
        {
            bool flag2 = !jscb.CanExecute;
            if (!flag2)
            {
                bool flag = string.IsNullOrWhiteSpace(param);
                if (!flag)
                {
                    // This task has no try/catch. If deserializing, posting or reading "code"
                    // throws, the task ends and jscb is never called.
                    Task.Run(delegate ()
                    {
                        JObject jData = JsonConvert.DeserializeObject<JObject>(param);
                        HttpResult httpResult = HttpModule.HttpPost_WithAuth(Config.ServerURL + "/api/WxKeFu/UpAutoReplyRule", jData);
                        if (httpResult != null && httpResult.StatusCode == HttpStatusCode.OK)
                        {
                            JObject jDataValue = httpResult.JsonToObject<JObject>();
                            if (jDataValue != null)
                            {
                                EnumErrorCode code = (EnumErrorCode)Convert.ToInt32(jDataValue["code"]);
                                this.parentForm.InvokeActionWithParam<EnumErrorCode>(delegate (EnumErrorCode errorCode)
                                {
                                    // Only this success path goes through the parent form's invoke
                                    // helper before triggering jscb.
                                    this.parentForm.JScript.TriggerJsCallback(jscb, new Result(errorCode));
                                }, code);
                            }
                            else
                            {
                                // This error reply and the one for a failed request are triggered
                                // directly from the worker task.
                                Result result = new Result(EnumErrorCode.error);
                                this.parentForm.JScript.TriggerJsCallback(jscb, result);
                            }
                        }
                        else
                        {
                            Result result = new Result(EnumErrorCode.error);
                            this.parentForm.JScript.TriggerJsCallback(jscb, result);
                        }
                    });
                }
            }
        }

        /// <summary>
        /// Has the same guard, body handling and reply paths as wxKeFuUpAutoReplyRule, and posts to
        /// AddAutoReplyRule.
        /// </summary>
        public void wxKeFuAddAutoReplyRule(IJavascriptCallback jscb, string param)
        {
            bool flag2 = !jscb.CanExecute;
            if (!flag2)
            {
                bool flag = string.IsNullOrWhiteSpace(param);
                if (!flag)
                {
                    Task.Run(delegate ()
                    {
                        JObject jData = JsonConvert.DeserializeObject<JObject>(param);
                        HttpResult httpResult = HttpModule.HttpPost_WithAuth(Config.ServerURL + "/api/WxKeFu/AddAutoReplyRule", jData);
                        if (httpResult != null && httpResult.StatusCode == HttpStatusCode.OK)
                        {
                            JObject jDataValue = httpResult.JsonToObject<JObject>();
                            if (jDataValue != null)
                            {
                                EnumErrorCode code = (EnumErrorCode)Convert.ToInt32(jDataValue["code"]);
                                this.parentForm.InvokeActionWithParam<EnumErrorCode>(delegate (EnumErrorCode errorCode)
                                {
                                    this.parentForm.JScript.TriggerJsCallback(jscb, new Result(errorCode));
                                }, code);
                            }
                            else
                            {
                                Result result = new Result(EnumErrorCode.error);
                                this.parentForm.JScript.TriggerJsCallback(jscb, result);
                            }
                        }
                        else
                        {
                            Result result = new Result(EnumErrorCode.error);
                            this.parentForm.JScript.TriggerJsCallback(jscb, result);
                        }
                    });
                }
            }
        }

        /// <summary>
        /// Has the same guard, body handling and reply paths as wxKeFuUpAutoReplyRule, and posts to
        /// DelAutoReplyRule.
        /// </summary>
        public void wxKeFuDelAutoReplyRule(IJavascriptCallback jscb, string param)
        {
            bool flag2 = !jscb.CanExecute;
            if (!flag2)
            {
                bool flag = string.IsNullOrWhiteSpace(param);
                if (!flag)
                {
                    Task.Run(delegate ()
                    {
                        JObject jData = JsonConvert.DeserializeObject<JObject>(param);
                        HttpResult httpResult = HttpModule.HttpPost_WithAuth(Config.ServerURL + "/api/WxKeFu/DelAutoReplyRule", jData);
                        if (httpResult != null && httpResult.StatusCode == HttpStatusCode.OK)
                        {
                            JObject jDataValue = httpResult.JsonToObject<JObject>();
                            if (jDataValue != null)
                            {
                                EnumErrorCode code = (EnumErrorCode)Convert.ToInt32(jDataValue["code"]);
                                this.parentForm.InvokeActionWithParam<EnumErrorCode>(delegate (EnumErrorCode errorCode)
                                {
                                    this.parentForm.JScript.TriggerJsCallback(jscb, new Result(errorCode));
                                }, code);
                            }
                            else
                            {
                                Result result = new Result(EnumErrorCode.error);
                                this.parentForm.JScript.TriggerJsCallback(jscb, result);
                            }
                        }
                        else
                        {
                            Result result = new Result(EnumErrorCode.error);
                            this.parentForm.JScript.TriggerJsCallback(jscb, result);
                        }
                    });
                }
            }
        }

        /// <summary>
        /// Sends a reply under the name "wxKeFuGetParameters" unless an exception occurs. The reply
        /// carries the code and the server's "data" token.
        /// </summary>
        private void RequestParameters()
        {
            // The full URL is also used as the log tag in the catch below.
            string url = Config.ServerURL + "/api/WxKeFu/GetParameters";
            try
            {
                HttpResult httpResult = HttpModule.HttpPost_WithAuth(url, null);
                // code starts as error and jData as null. A failed request or an unreadable body
                // still sends a reply, with code error and data null.
                EnumErrorCode code = EnumErrorCode.error;
                JObject jData = null;
                bool ok = httpResult != null && httpResult.StatusCode == HttpStatusCode.OK;
                if (ok)
                {
                    jData = httpResult.JsonToObject<JObject>();
                    if (jData != null)
                    {
                        // The explicit int cast throws when "code" is missing or null, unlike
                        // Convert.ToInt32 in the public methods. That case is logged and no reply
                        // is sent.
                        code = (EnumErrorCode)((int)jData["code"]);
                    }
                }
                // The delegate captures code and jData once both are final. Reading "data" inside
                // it gives null when the key is absent.
                this.parentForm.InvokeAction(delegate
                {
                    this.parentForm.JScript.TriggerJsCallback("wxKeFuGetParameters", new Result(code)
                    {
                        data = jData != null ? jData["data"] : null
                    });
                });
            }
            catch (Exception e)
            {
                // Catches exceptions from the request, the parsing and the cast, and logs them
                // under the request URL.
                LogHelper.SaveLog(url, "error", e.ToString());
            }
        }

        /// <summary>
        /// Same steps as RequestParameters, for LoadAutoReplyRule. It replies under the name
        /// "wxKeFuLoadAutoReplyRule" with code and the server's "data", or with code error and null
        /// data on failure.
        /// </summary>
        private void RequestAutoReplyRules()
        {
            string url = Config.ServerURL + "/api/WxKeFu/LoadAutoReplyRule";
            try
            {
                HttpResult httpResult = HttpModule.HttpPost_WithAuth(url, null);
                EnumErrorCode code = EnumErrorCode.error;
                JObject jData = null;
                bool ok = httpResult != null && httpResult.StatusCode == HttpStatusCode.OK;
                if (ok)
                {
                    jData = httpResult.JsonToObject<JObject>();
                    if (jData != null)
                    {
                        // A missing "code" makes this cast throw, so the catch logs it and no
                        // reply goes out.
                        code = (EnumErrorCode)((int)jData["code"]);
                    }
                }
                this.parentForm.InvokeAction(delegate
                {
                    this.parentForm.JScript.TriggerJsCallback("wxKeFuLoadAutoReplyRule", new Result(code)
                    {
                        data = jData != null ? jData["data"] : null
                    });
                });
            }
            catch (Exception e)
            {
                // Logged under the full LoadAutoReplyRule URL, and the page gets no callback in
                // this case.
                LogHelper.SaveLog(url, "error", e.ToString());
            }
        }

        /// <summary>
        /// Same steps as RequestParameters, for GetRuleModel. It replies under the name
        /// "wxKeFuGetRuleModel" with the code and the server's "data" when both could be read.
        /// </summary>
        private void RequestRuleModel()
        {
            string url = Config.ServerURL + "/api/WxKeFu/GetRuleModel";
            try
            {
                HttpResult httpResult = HttpModule.HttpPost_WithAuth(url, null);
                EnumErrorCode code = EnumErrorCode.error;
                JObject jData = null;
                bool ok = httpResult != null && httpResult.StatusCode == HttpStatusCode.OK;
                if (ok)
                {
                    jData = httpResult.JsonToObject<JObject>();
                    if (jData != null)
                    {
                        // As in the other helpers, a missing or null "code" throws here instead of
                        // becoming 0.
                        code = (EnumErrorCode)((int)jData["code"]);
                    }
                }
                this.parentForm.InvokeAction(delegate
                {
                    this.parentForm.JScript.TriggerJsCallback("wxKeFuGetRuleModel", new Result(code)
                    {
                        data = jData != null ? jData["data"] : null
                    });
                });
            }
            catch (Exception e)
            {
                // Any exception ends the request with this log entry only, so the page gets no
                // reply.
                LogHelper.SaveLog(url, "error", e.ToString());
            }
        }
    }
}
