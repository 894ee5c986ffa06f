/*
 * Three settings operations from the hosted page follow the same flow. Each parses the page's
 * JSON, posts it with authentication to its own endpoint under Config.ServerURL, and treats the
 * reply as successful only when it is HTTP 200, a JSON object, and carries the success error code.
 * It then switches to parentForm's UI thread, where it either calls the page function named by
 * callback with the reply's data part or shows a fixed alert. The methods share no state apart
 * from parentForm and the static configuration, and need no call order.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using CefSharp.WinForms.Internals;
using LandaTix.Code.Common;
using LandaTix.Code.Enums;
using LandaTix.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LandaTix.Code.JSObjects.Settings
{
    /// <summary>
    /// 系统设置对象
    /// </summary>
    public partial class JSSettings
    {
        /// <summary>
        /// 修改密码
        /// </summary>
        /// <param name="json"></param>
        /// <param name="callback"></param>
        /// <returns></returns>
        public async Task EditPassword(string json, string callback)
        {
            // Task.Run moves the blocking HTTP call off the caller's thread. Because the try/catch
            // sits inside the lambda, exceptions it catches are logged and do not fault the
            // returned task.
            await Task.Run(() =>
            {
                // An exception here, such as malformed input JSON or a failed request, skips the
                // UI step entirely. The page then gets neither its callback nor the alert, only a
                // log entry.
                try
                {
                    #region 修改密码接口远程操作
                    //定义URL
                    var url = Config.ServerURL + Res.Setting.JSWebURL34;
                    //创建对象
                    var result = HttpModule.HttpPost_WithAuth(url, JsonConvert.DeserializeObject(json));
                    //操作状态
                    var success = false;
                    //回更集合
                    JObject data = null;
                    //验证返回状态
                    if (result.StatusCode == System.Net.HttpStatusCode.OK)
                    {
                        // DeserializeObject returns a JObject only for a JSON object body. Arrays
                        // and primitives become null through the as cast, and the reply is then
                        // treated as a failure.
                        data = JsonConvert.DeserializeObject(result.Html) as JObject;
                        if (data != null)
                        {
                            //错误号
                            var errorCode = (EnumErrorCode)data[Dictionary.ErrorCode].Check_Int();
                            //验证错误号
                            if (errorCode == EnumErrorCode.success)
                            {
                                // Success requires all three checks to pass. Both the HTTP status
                                // and the server's own error code must indicate success.
                                success = true;
                            }
                        }
                    }
                    #endregion
                    //回更JS指定方法
                    parentForm.InvokeOnUiThreadIfRequired(() =>
                    {
                        //验证操作状态
                        if (success)
                        {
                            // The script text is built as callback(json). For example, callback
                            // "onDone" and data {"id":1} run onDone({"id":1}). If the reply lacks
                            // the data key, the indexer yields null and the call receives null.
                            parentForm.ExecuteJavascript(callback + "(" + JsonConvert.SerializeObject(data[Dictionary.Data], Formatting.None) + ")");
                        }
                        else
                        {
                            // One alert covers every non-exception failure: a non-200 status, a
                            // body that is not an object, or an error code other than success.
                            parentForm.ExecuteJavascript("alert('" + Res.Setting.String52 + "')");
                        }
                    });
                }
                catch (Exception ex)
                {
                    // Each method logs with its own message prefix, so the log shows which
                    // operation failed.
                    LogHelper.Log(Res.Setting.String03 + ex.ToString());
                }
            });
        }

        /// <summary>
        /// 修改昵称
        /// </summary>
        /// <param name="json"></param>
        /// <param name="callback"></param>
        /// <returns></returns>
        public async Task SetNickName(string json, string callback)
        {
            // Follows the same flow as EditPassword, posting to the nickname endpoint instead.
            await Task.Run(() =>
            {
                try
                {
                    #region 修改昵称接口远程操作
                    //定义URL
                    var url = Config.ServerURL + Res.Setting.JSWebURL33;
                    //创建对象
                    var result = HttpModule.HttpPost_WithAuth(url, JsonConvert.DeserializeObject(json));
                    //操作状态
                    var success = false;
                    //回更集合
                    JObject data = null;
                    //验证返回状态
                    if (result.StatusCode == System.Net.HttpStatusCode.OK)
                    {
                        // A body that is not a JSON object leaves data null, and success stays
                        // false.
                        data = JsonConvert.DeserializeObject(result.Html) as JObject;
                        if (data != null)
                        {
                            //错误号
                            var errorCode = (EnumErrorCode)data[Dictionary.ErrorCode].Check_Int();
                            //验证错误号
                            if (errorCode == EnumErrorCode.success)
                            {
                                // This is only reached when the status is 200 and the error code
                                // is success.
                                success = true;
                            }
                        }
                    }
                    #endregion
                    //回更JS指定方法
                    parentForm.InvokeOnUiThreadIfRequired(() =>
                    {
                        //验证操作状态
                        if (success)
                        {
                            // The success branch only runs with a non-null data object, so
                            // indexing it here is covered by the checks above.
                            parentForm.ExecuteJavascript(callback + "(" + JsonConvert.SerializeObject(data[Dictionary.Data], Formatting.None) + ")");
                        }
                        else
                        {
                            // This shares the same alert text with the other two operations.
                            parentForm.ExecuteJavascript("alert('" + Res.Setting.String52 + "')");
                        }
                    });
                }
                catch (Exception ex)
                {
                    // This prefix differs from the ones used by EditPassword and SetSignature.
                    LogHelper.Log(Res.Setting.String05 + ex.ToString());
                }
            });
        }

        /// <summary>
        /// 修改签名
        /// </summary>
        /// <param name="json"></param>
        /// <param name="callback"></param>
        /// <returns></returns>
        public async Task SetSignature(string json, string callback)
        {
            // Follows the same flow as the other two methods, posting to the signature endpoint.
            await Task.Run(() =>
            {
                try
                {
                    #region 签名修改接口远程操作
                    //定义URL
                    var url = Config.ServerURL + Res.Setting.JSWebURL32;
                    //创建对象
                    var result = HttpModule.HttpPost_WithAuth(url, JsonConvert.DeserializeObject(json));
                    //操作状态
                    var success = false;
                    //回更集合
                    JObject data = null;
                    //验证返回状态
                    if (result.StatusCode == System.Net.HttpStatusCode.OK)
                    {
                        data = JsonConvert.DeserializeObject(result.Html) as JObject;
                        // An unparseable reply throws instead of returning null, and is handled by
                        // the catch below.
                        if (data != null)
                        {
                            //错误号
                            var errorCode = (EnumErrorCode)data[Dictionary.ErrorCode].Check_Int();
                            //验证错误号
                            if (errorCode == EnumErrorCode.success)
                            {
                                success = true;
                            }
                        }
                    }
                    #endregion
                    //回更JS指定方法
                    parentForm.InvokeOnUiThreadIfRequired(() =>
                    {
                        //验证操作状态
                        if (success)
                        {
                            // The serialized data uses Formatting.None, so the script call is
                            // built on a single line.
                            parentForm.ExecuteJavascript(callback + "(" + JsonConvert.SerializeObject(data[Dictionary.Data], Formatting.None) + ")");
                        }
                        else
                        {
                            // A failure reported by the server shows this alert and does not call
                            // the page's callback.
                            parentForm.ExecuteJavascript("alert('" + Res.Setting.String52 + "')");
                        }
                    });
                }
                catch (Exception ex)
                { LogHelper.Log(Res.Setting.String08 + ex.ToString()); }
            });
        }
    }
}
