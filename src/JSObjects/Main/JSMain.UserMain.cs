/*
 * Three page-callable lookups against the chat API: the full user record, a reduced record and a
 * work order. Each runs on Task.Run, posts the page's param with auth, parses the reply with
 * JObject.Parse and hands the outcome to the UI thread. On a non-success code, the page's error
 * function is called with Public.String33 and the callback is not called. GetWorkOrder also caches
 * the fetched order in WorkOrderCacheManager on a separate task, and it builds a separate message
 * from the server's msg for limit_error.
 */
using CefSharp;
using CefSharp.WinForms.Internals;
using LandaTix.Code.Cache;
using LandaTix.Code.Common;
using LandaTix.Code.Enums;
using LandaTix.Code.Models;
using LandaTix.Forms;
using LandaTix.Res;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Net;
using System.Threading.Tasks;

namespace LandaTix.Code.JSObjects.Main
{
    public partial class JSMain
    {
        public void GetUserMain(string param, IJavascriptCallback callback)
        {
            Task.Run(delegate ()
            {
                try
                {
                    string url = Config.ServerURL + "/chat/api/Chat/GetUserMain";
                    // param is passed on as the raw string, while the other two lookups parse it
                    // into a JObject first.
                    HttpResult httpResult = HttpModule.HttpPost_WithAuth(url, param);
                    bool flag = httpResult.StatusCode == HttpStatusCode.OK;
                    JObject jData = null;
                    EnumErrorCode code;
                    if (flag)
                    {
                        // JObject.Parse throws when a 200 body is not a JSON object; the catch
                        // logs this, and neither the callback nor the error function runs.
                        jData = (JObject)JObject.Parse(httpResult.Html);
                        code = (EnumErrorCode)CheckData.Check_Int(jData["code"]);
                    }
                    else
                    {
                        code = EnumErrorCode.error;
                    }

                    this.parentForm.InvokeOnUiThreadIfRequired(delegate ()
                    {
                        // code can only be success after a 200 reply was parsed, so jData is never
                        // null inside this branch.
                        bool flag2 = code == EnumErrorCode.success;
                        if (flag2)
                        {
                            // The reply is changed on the UI thread by adding curUserPwd, read
                            // from the local setting CurUserPassword; JObject.Add throws if the
                            // reply already has that key.
                            jData.Add("curUserPwd", (string)Config.GetLocalSettingValue("CurUserPassword"));
                            callback.ExecuteAsync(new object[]
                            {
                                JsonConvert.SerializeObject(jData, Formatting.None)
                            });
                        }
                        else
                        {
                            // Builds a call in the shape {0}("{1}",{2}): the error function name,
                            // Public.String33 inside double quotes, and
                            // CommonRes._function_undefined as the second argument.
                            this.parentForm.ExecuteJavascript(string.Format("{0}(\"{1}\",{2})", CommonRes.Jscode_function_Error, Public.String33, CommonRes._function_undefined));
                        }
                    });
                }
                catch (Exception ex)
                {
                    Code.Common.LogHelper.Log("GetUserMain异常，错误信息：" + ex.ToString());
                }
            });
        }

        /// <summary>
        /// Same request as GetUserMain, but the callback gets only the reply's Data member and no
        /// password is added. The key lookup is case-sensitive, and a missing Data member makes the
        /// callback receive the text null.
        /// </summary>
        public void GetUserMainSimple(string param, IJavascriptCallback callback)
        {
            Task.Run(delegate ()
            {
                try
                {
                    string url = Config.ServerURL + "/chat/api/Chat/GetUserMain";
                    HttpResult httpResult = HttpModule.HttpPost_WithAuth(url, JObject.Parse(param));
                    bool flag = httpResult.StatusCode == HttpStatusCode.OK;
                    JObject jData = null;
                    EnumErrorCode code;
                    if (flag)
                    {
                        jData = (JObject)JObject.Parse(httpResult.Html);
                        code = (EnumErrorCode)CheckData.Check_Int(jData["code"]);
                    }
                    else
                    {
                        code = EnumErrorCode.error;
                    }

                    this.parentForm.InvokeOnUiThreadIfRequired(delegate ()
                    {
                        bool flag2 = code == EnumErrorCode.success;
                        if (flag2)
                        {
                            callback.ExecuteAsync(new object[]
                            {
                                JsonConvert.SerializeObject(jData["Data"], Formatting.None)
                            });
                        }
                        else
                        {
                            this.parentForm.ExecuteJavascript(string.Format("{0}(\"{1}\",{2})", CommonRes.Jscode_function_Error, Public.String33, CommonRes._function_undefined));
                        }
                    });
                }
                catch (Exception ex)
                {
                    Code.Common.LogHelper.Log("GetUserMain异常，错误信息：" + ex.ToString());
                }
            });
        }

        /// <summary>
        /// Fetches one work order. On success it caches the order and returns its Data; on
        /// limit_error it shows Res.Main.String63 followed by the server's msg; on any other code
        /// it shows the generic message.
        /// </summary>
        public void GetWorkOrder(string param, IJavascriptCallback callback)
        {
            Task.Run(delegate ()
            {
                try
                {
                    string url = Config.ServerURL + "/chat/api/Chat/GetWorkOrder";
                    HttpResult httpResult = HttpModule.HttpPost_WithAuth(url, JObject.Parse(param));
                    bool flag = httpResult.StatusCode == HttpStatusCode.OK;
                    JObject jData = null;
                    EnumErrorCode code;
                    if (flag)
                    {
                        jData = (JObject)JObject.Parse(httpResult.Html);
                        code = (EnumErrorCode)CheckData.Check_Int(jData["code"]);
                    }
                    else
                    {
                        code = EnumErrorCode.error;
                    }

                    this.parentForm.InvokeOnUiThreadIfRequired(delegate ()
                    {
                        bool flag2 = code == EnumErrorCode.success;
                        if (flag2)
                        {
                            // Caching runs on its own task, and the callback below does not wait
                            // for it. Data is read through CheckData.Check_String and deserialized
                            // into WorkOrderItem, so it is expected to hold the order as JSON
                            // text.
                            Task.Run(delegate ()
                            {
                                WorkOrderItem workOrderItem = JsonConvert.DeserializeObject<WorkOrderItem>((string)CheckData.Check_String(jData["Data"]));
                                bool flag3 = workOrderItem != null;
                                if (flag3)
                                {
                                    // The cache key is the order id as text, and 30 is passed as
                                    // the last argument of CacheHistoryWorkOrder.
                                    WorkOrderCacheManager.CacheHistoryWorkOrder(workOrderItem.id.ToString(), workOrderItem, 30);
                                }
                            });
                            // The page gets Data exactly as the server sent it, whether or not the
                            // caching task succeeds.
                            callback.ExecuteAsync(new object[]
                            {
                                JsonConvert.SerializeObject(jData["Data"], Formatting.None)
                            });
                        }
                        else if (code == EnumErrorCode.limit_error)
                        {
                            string msg = (string)CheckData.Check_String(jData["msg"]);
                            // JsonConvert.ToString quotes and escapes the combined message, so
                            // this format string, unlike the generic branch, adds no quotes of its
                            // own.
                            this.parentForm.ExecuteJavascript(string.Format("{0}({1},{2})", CommonRes.Jscode_function_Error, JsonConvert.ToString(LandaTix.Res.Main.String63 + msg), CommonRes._function_undefined));
                        }
                        else
                        {
                            this.parentForm.ExecuteJavascript(string.Format("{0}(\"{1}\",{2})", CommonRes.Jscode_function_Error, Public.String33, CommonRes._function_undefined));
                        }
                    });
                }
                catch (Exception ex)
                {
                    Code.Common.LogHelper.Log("GetUserMainSimple异常，错误信息：" + ex.ToString());
                }
            });
        }
    }
}
