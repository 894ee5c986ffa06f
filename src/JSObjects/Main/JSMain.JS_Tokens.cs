/*
 * Connects JavaScript calls from the embedded browser page to the CRM server's token endpoints.
 * Each network method posts the raw JSON param to Config.ServerURL plus an endpoint constant on a
 * background task. It reads ErrorCode from the JSON reply, then either answers through the
 * IJavascriptCallback or runs MiChatClient.CloseRound in the page with an error string.
 * JS_GetToken and JS_RefreshToken return a session object built from the reply. The two
 * refresh-and-save methods instead cache the request param, minus EmpID, under that EmpID in
 * CRMCacheManager. JS_SetSessionData writes to that cache directly, with no request.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using LandaTix.Code.Enums;
using LandaTix.Code.Common;
using CefSharp;
using CefSharp.WinForms.Internals;
using LandaTix.Forms;
using CefSharp.Handler;
using LandaTix.Res;
using LandaTix.Code.SysUpEx;
using System.Web.Script.Serialization;
using System.Threading.Tasks;
using LandaTix.Code.Models;

namespace LandaTix.Code.JSObjects.Main
{
    public partial class JSMain
    {
        //从CRM获取C#的token
        public void JS_GetToken(string param, IJavascriptCallback callback)
        {
            // The URL is built on the calling thread; everything after it runs on the started
            // task, so this method returns to the page at once and results arrive only through the
            // callback or page script.
            var url = string.Concat(Config.ServerURL, ConstPort.GetToken);
            new Task(() =>
            {
                // Starts as error so that a null body or a reply that never gets parsed falls into
                // the failure branches.
                var code = EnumErrorCode.error;
                try
                {
                    var result = HttpModule.HttpPost_WithAuth(url, param);
                    JObject jData = null;
                    // A null body leaves jData null and code at error; with a 200 status that
                    // still opens the failure window below.
                    if (result.Html != null)
                          jData = JObject.Parse(result.Html);
                    if (jData != null)
                        code = (EnumErrorCode)jData["ErrorCode"].Check_Int(); 

                    if (result.StatusCode == System.Net.HttpStatusCode.OK)
                    {
                        // A 200 reply whose ErrorCode is not success is reported in a chat window,
                        // and the callback is never invoked.
                        if(code != EnumErrorCode.success)
                        {
                            parentForm.OpenChatWindow(LandaTix.Res.Public.String33, $"无法登陆", "error");
                        }
                        else
                        {
                            // Each session field is copied by name from the reply through
                            // Check_String.
                            var session = new SessionItem()
                            {
                                CheckCode = jData["CheckCode"].Check_String(),
                                CompanyName = jData["CompanyName"].Check_String(),
                                EmpID = jData["EmpID"].Check_String(),
                                EmpName = jData["EmpName"].Check_String(),
                                EmpType = jData["EmpType"].Check_String(),
                                MiChatUserName = jData["MiChatUserName"].Check_String(),
                                MiChatPasswordOriginal = jData["MiChatPasswordOriginal"].Check_String(),
                                OrgName = jData["OrgName"].Check_String(),
                                TimeKey = jData["TimeKey"].Check_String(),
                                TimeStamp = jData["TimeStamp"].Check_String()
                            };
                            // The page receives {session, data}, where data is the reply's
                            // ErrorData token passed through unchanged, serialized without
                            // indentation.
                            callback.ExecuteAsync(JsonConvert.SerializeObject(new
                            {
                                session,
                                data = jData["ErrorData"]
                            }, Formatting.None));
                        }
                    }
                    else
                    {
                        // Any non-200 status closes the round with the token-parameter error,
                        // whatever ErrorCode the body held.
                        parentForm.ExecuteJavascript(string.Concat(@"MiChatClient.CloseRound('", ConstVal.STR_TOKEN_PARAM_ERROR, "');"));
                    }
                }
                catch (Exception ex)
                {
                    // Parse and network errors end here and are only logged, so the page gets no
                    // callback and no CloseRound.
                    LogHelper.Log(string.Concat("从CRM获取token时出现错误:", ex.ToString()));
                }
            }).Start();
        }


        //向CRM发送请求刷新Token
        public void JS_RefreshToken(string param, IJavascriptCallback callback)
        {
            // This try covers only building the URL and starting the task; work inside the
            // Task.Run lambda runs outside it.
            try
            {
                var url = string.Concat(Config.ServerURL, ConstPort.RefreshToken);
                Task.Run(() =>
                {
                    var code = EnumErrorCode.error;

                    var result = HttpModule.HttpPost_WithAuth(url, param);
                    JObject jData = null;
                    if (result.Html != null)
                        jData = JObject.Parse(result.Html);
                    if (jData != null)
                        code = (EnumErrorCode)jData["ErrorCode"].Check_Int();

                    if (result.StatusCode == System.Net.HttpStatusCode.OK)
                    {
                        // Both ErrorCode outcomes are handled on the UI thread; the non-200 branch
                        // below calls ExecuteJavascript from the worker thread.
                        parentForm.InvokeOnUiThreadIfRequired(() =>
                        {
                            if (code != EnumErrorCode.success)
                            {
                                // Unlike JS_GetToken, a failed ErrorCode here closes the round
                                // with String33 instead of opening a chat window.
                                parentForm.ExecuteJavascript(string.Concat(@"MiChatClient.CloseRound('", LandaTix.Res.Public.String33, "');"));
                            }
                            else
                            {
                                var session = new SessionItem()
                                {
                                    CheckCode = jData["CheckCode"].Check_String(),
                                    CompanyName = jData["CompanyName"].Check_String(),
                                    EmpID = jData["EmpID"].Check_String(),
                                    EmpName = jData["EmpName"].Check_String(),
                                    EmpType = jData["EmpType"].Check_String(),
                                    MiChatUserName = jData["MiChatUserName"].Check_String(),
                                    MiChatPasswordOriginal = jData["MiChatPasswordOriginal"].Check_String(),
                                    OrgName = jData["OrgName"].Check_String(),
                                    TimeKey = jData["TimeKey"].Check_String(),
                                    TimeStamp = jData["TimeStamp"].Check_String()
                                };
                                // The callback payload has the same {session, data} shape as
                                // JS_GetToken's.
                                callback.ExecuteAsync(JsonConvert.SerializeObject(new
                                {
                                    session,
                                    data = jData["ErrorData"]
                                }, Formatting.None));
                            }
                        });
                    }
                    else
                    {
                        parentForm.ExecuteJavascript(string.Concat(@"MiChatClient.CloseRound('", ConstVal.STR_TOKEN_PARAM_ERROR, "');"));
                    }
                });
            }
            catch (Exception ex)
            {
                LogHelper.Log(string.Concat("向CRM发送请求刷新Token出现错误:", ex.ToString()));
            }

        }



        //向CRM发送请求刷新Token
        public void JS_RefreshCRMTokenByCustomerTabLogin(string param, IJavascriptCallback callback)
        {
            // The URL, request and parsing all sit inside the try, so exceptions before the UI
            // hand-off are logged.
            Task.Run(() =>
            {
                try
                {
                    var url = string.Concat(Config.ServerURL, ConstPort.RefreshToken);
                    var code = EnumErrorCode.error;

                    var result = HttpModule.HttpPost_WithAuth(url, param);
                    JObject jData = null;
                    // The body is parsed only on a 200 status; any other status keeps code at
                    // error and takes the String33 CloseRound path, so this method has no
                    // token-parameter-error branch.
                    if (result.StatusCode == System.Net.HttpStatusCode.OK)
                    {
                        jData = JObject.Parse(result.Html);
                        if (jData != null)
                            code = (EnumErrorCode)jData["ErrorCode"].Check_Int();
                    }

                    parentForm.InvokeOnUiThreadIfRequired(() =>
                    {
                        if (code != EnumErrorCode.success)
                        {
                            parentForm.ExecuteJavascript(string.Concat(@"MiChatClient.CloseRound('", LandaTix.Res.Public.String33, "');"));
                        }
                        else
                        {
                            // The cache is updated from the request param, not the reply. For
                            // example, {"EmpID":"7","Token":"x"} becomes UpdateCacheCustomer("7",
                            // {"Token":"x"}).
                            Task.Run(() =>
                            {
                                var dicPara = JsonConvert.DeserializeObject<Dictionary<string, object>>(param);
                                var empId = dicPara["EmpID"].Check_String();
                                dicPara.Remove("EmpID");
                                CRMCacheManager.UpdateCacheCustomer(empId, dicPara);
                            });
                            // The callback fires with no arguments and does not wait for the cache
                            // task above, so the page may continue before the cache is written.
                            callback.ExecuteAsync();
                        }
                    });
                }
                catch (Exception ex)
                {
                    LogHelper.Log(string.Concat("向CRM发送请求刷新Token出现错误:", ex.ToString()));
                }
            });

        }



        //保存getToken返回的原数据
        public void JS_SetSessionData(string param, IJavascriptCallback callback)
        {
            // Runs on the calling thread with no try; EmpID stays in the stored dictionary, unlike
            // the refresh methods, and the callback is not used.
            var dicPara = JsonConvert.DeserializeObject<Dictionary<string, object>>(param);
            CRMCacheManager.UpdateCacheCustomer(dicPara["EmpID"].Check_String(), dicPara);
        }



        //刷新token同时保存数据
        public void JS_RefreshToken_CheckLogin(string param, IJavascriptCallback callback)
        {
            // Same request, UI hand-off and cache flow as JS_RefreshCRMTokenByCustomerTabLogin;
            // only the logged message differs.
            Task.Run(() =>
            {
                try
                {
                    var url = string.Concat(Config.ServerURL, ConstPort.RefreshToken);
                    var code = EnumErrorCode.error;

                    var result = HttpModule.HttpPost_WithAuth(url, param);
                    JObject jData = null;
                    if (result.StatusCode == System.Net.HttpStatusCode.OK)
                    {
                        jData = JObject.Parse(result.Html);
                        if (jData != null)
                            code = (EnumErrorCode)jData["ErrorCode"].Check_Int();
                    }

                    parentForm.InvokeOnUiThreadIfRequired(() =>
                    {
                        if (code != EnumErrorCode.success)
                        {
                            // Any non-success code, including one caused by a non-200 status,
                            // closes the round with String33.
                            parentForm.ExecuteJavascript(string.Concat(@"MiChatClient.CloseRound('", LandaTix.Res.Public.String33, "');"));
                        }
                        else
                        {
                            // Deserializing param again here rather than reusing a reply value
                            // means the cached fields are exactly what the page sent, minus EmpID.
                            Task.Run(() =>
                            {
                                var dicPara = JsonConvert.DeserializeObject<Dictionary<string, object>>(param);
                                var empId = dicPara["EmpID"].Check_String();
                                dicPara.Remove("EmpID");
                                CRMCacheManager.UpdateCacheCustomer(empId, dicPara);
                            });
                            callback.ExecuteAsync();
                        }
                    });
                }
                catch (Exception ex)
                {
                    // Only exceptions raised before the UI hand-off reach this log; the inner
                    // cache task is not covered by this try.
                    LogHelper.Log(string.Concat("刷新token并保存数据时出现错误:", ex.ToString()));
                }
            });
        }

    }
}
