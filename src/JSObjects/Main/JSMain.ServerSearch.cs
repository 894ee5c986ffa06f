/*
 * Both methods forward a JSON filter from the page to a server search endpoint with an
 * authenticated POST, and hand the raw reply back to a JavaScript callback. Each one does the
 * request and the reply check on a worker thread. It treats the call as a success only when HTTP
 * returns 200, the body parses as a JSON object, and its "code" field equals success. On success
 * the page's callback gets the body. On any other outcome a warning box is shown on the form's
 * thread and the callback is never called.
 */
using CefSharp;
using CefSharp.Structs;
using CefSharp.WinForms.Internals;
using LandaTix.Code.Common;
using LandaTix.Code.Enums;
using LandaTix.Forms;
using LandaTix.Res;
using Newtonsoft.Json;
using System;
using System.Net;
using System.Web;
using System.Windows.Forms;

namespace LandaTix.Code.JSObjects.Main
{
    public partial class JSMain
    {
        /// <summary>
        /// 筛选搜索用户
        /// </summary>
        public void Main_SearchUsers(string param, IJavascriptCallback callback)
        {
            // When the main form is null the method returns at once, so the page's callback is
            // never invoked and no message appears.
            Forms.FMain _fmain = HTMLGUI.ChatAction.MainForm;
            if (_fmain != null)
            {
                // The request and result check run on a worker thread; only the result handling
                // is marshalled to the form's thread.
                System.Threading.Tasks.Task.Run(new Action(() =>
                {
                    try
                    {
                        EnumErrorCode code;
                        Newtonsoft.Json.Linq.JObject jData;
                        string url = Config.ServerURL + "/User/SearchUsers";

                        //获取数据
                        HttpResult result = HttpModule.HttpPost_WithAuth(url, JsonConvert.DeserializeObject(param));
                        // The code starts as error and stays error unless every later check
                        // passes. For example, a 500 reply or a body that is a JSON array both end
                        // in the warning.
                        code = EnumErrorCode.error;
                        if (result.StatusCode == System.Net.HttpStatusCode.OK)
                        {
                            // The `as` cast gives null for a top-level array or scalar body, so
                            // those count as failure instead of throwing.
                            jData = JsonConvert.DeserializeObject(result.Html) as Newtonsoft.Json.Linq.JObject;
                            if (jData != null)
                            {
                                // The server's "code" value is read as an int and cast to the
                                // enum, and only the value equal to success lets the reply
                                // through.
                                code = (EnumErrorCode)CheckData.Check_Int(jData["code"]);
                            }
                        }

                        parentForm.InvokeOnUiThreadIfRequired(() =>
                        {
                            if (code == EnumErrorCode.success)
                            {
                                // The page is given the server's reply as it came.
                                callback.ExecuteAsync(result.Html);
                            }
                            else
                            {
                                // The warning text is three settings strings joined together, and
                                // no callback is made, so the page receives no failure reply.
                                MsgBox.Warning(parentForm, Setting.String55 + Setting.String52 + Setting.String19316);
                            }
                        });
                    }
                    catch (Exception ex)
                    {
                        // An exception from the request, the parsing or the invoke is logged and
                        // swallowed, and neither the callback nor a message box follows.
                        LogHelper.Log("执行[Main_SearchUsers]异常：" + ex.ToString());
                    }
                }));
            }
        }

        /// <summary>
        /// 筛选搜索聊天记录
        /// </summary>
        public void Main_SearchChatLogs(string param, IJavascriptCallback callback)
        {
            Forms.FMain _fmain = HTMLGUI.ChatAction.MainForm;
            if (_fmain != null)
            {
                // Mirrors Main_SearchUsers step for step. Only the endpoint path and the log label
                // differ, so a change to one method usually belongs in both.
                System.Threading.Tasks.Task.Run(new Action(() =>
                {
                    try
                    {
                        EnumErrorCode code;
                        Newtonsoft.Json.Linq.JObject jData;
                        string url = Config.ServerURL + "/Chat/SearchChatLogs";

                        //获取数据
                        HttpResult result = HttpModule.HttpPost_WithAuth(url, JsonConvert.DeserializeObject(param));
                        code = EnumErrorCode.error;
                        if (result.StatusCode == System.Net.HttpStatusCode.OK)
                        {
                            jData = JsonConvert.DeserializeObject(result.Html) as Newtonsoft.Json.Linq.JObject;
                            if (jData != null)
                            {
                                code = (EnumErrorCode)CheckData.Check_Int(jData["code"]);
                            }
                        }

                        parentForm.InvokeOnUiThreadIfRequired(() =>
                        {
                            if (code == EnumErrorCode.success)
                            {
                                callback.ExecuteAsync(result.Html);
                            }
                            else
                            {
                                MsgBox.Warning(parentForm, Setting.String55 + Setting.String52 + Setting.String19316);
                            }
                        });
                    }
                    catch (Exception ex)
                    {
                        // The log label names this method so its failures can be told apart from
                        // those of the user search.
                        LogHelper.Log("执行[Main_SearchChatLogs]异常：" + ex.ToString());
                    }
                }));
            }
        }
    }
}
