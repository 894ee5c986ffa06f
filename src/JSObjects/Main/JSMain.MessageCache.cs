/*
 * Handles three requests that each take their input as strings and, where a JavaScript callback is
 * given, answer through it as a JSON string, with the work moved off the calling thread.
 * GetMessageCache looks up the visitor's session and a cached message, posts their ids to the
 * server, and drops the cache entry when the server's errcode is success. UserLogOut posts the
 * caller's JSON to the logout endpoint and then, on the UI thread, stops the WebSocket, clears
 * sessions and closes the application. GetOperatorList filters the cached operator list. Each logs
 * exceptions instead of rethrowing, so a thrown exception means no callback.
 */
using CefSharp;
using CefSharp.WinForms.Internals;
using LandaTix.Code.Common;
using LandaTix.Code.Enums;
using LandaTix.Code.Models;
using LandaTix.Code.Models.Message;
using Mi.UI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace LandaTix.Code.JSObjects.Main
{
    public partial class JSMain
    {
        // ==================== 缓存管理模块 ====================

        #region 获取缓存消息
        /// <summary>
        /// 根据缓存消息请求服务端，成功后删除该缓存消息
        /// </summary>
        /// <param name="visitorid"></param>
        /// <param name="msgid"></param>
        /// <param name="javascriptCallback"></param>
        public void GetMessageCache(string visitorid, string msgid, IJavascriptCallback javascriptCallback)
        {
            // A Func<Task> is used so that Task.Run unwraps and awaits the async lambda's own task
            // rather than only its start.
            Func<Task> action = async () =>
            {
                try
                {
                    JObject jData = new JObject();
                    // Starts as error, so a missing visitor id, session or cached message, a
                    // non-OK status or an unparsable body all report 0.
                    EnumErrorCode code = EnumErrorCode.error;
                    if (!string.IsNullOrEmpty(visitorid))
                    {
                        SessionItem session = SessionCacheManager.GetSessionItem(visitorid);
                        if (session != null)
                        {
                            MessageItem message = MessageCacheManager.GetMessageItem(msgid);
                            if (message != null)
                            {
                                string url = Config.ServerURL + "/chatopt/GetDownloadUrl";
                                // Sends the session's accessway and sessionid plus the cached
                                // message's seqid; only the errcode of the reply is used.
                                HttpResult httpResult = HttpModule.HttpPost_WithAuth(url, new
                                {
                                    accessway = session.accessway,
                                    sessionid = session.sessionid,
                                    visitorid = visitorid,
                                    msgid = msgid,
                                    seqid = message.seqid
                                });

                                JObject jResult = null;
                                if (httpResult.StatusCode == HttpStatusCode.OK)
                                {
                                    jResult = JsonConvert.DeserializeObject(httpResult.Html) as JObject;
                                    if (jResult != null)
                                    {
                                        code = (EnumErrorCode)CheckData.Check_Int(jResult["errcode"]);
                                        if (code == EnumErrorCode.success)
                                        {
                                            // Removal happens only on success, so after a failed
                                            // request the message stays cached and the same call
                                            // can be made again.
                                            MessageCacheManager.RemoveMessageItem(msgid);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    jData.Add("msgid", msgid);
                    // Here success maps to 1, whereas GetOperatorList marks success with 0.
                    jData.Add("code", code == EnumErrorCode.success ? 1 : 0);
                    // Reached on every non-throwing path, so JavaScript gets an answer for
                    // failures as well as successes.
                    await javascriptCallback.ExecuteAsync(JsonConvert.SerializeObject(jData, Formatting.None));
                }
                catch (Exception ex)
                {
                    LogHelper.Log("GetMessageCache error: " + ex.ToString());
                }
            };
            Action taskActon = async () =>
            {
                await Task.Run(action);
            };
            // The async lambda is fire-and-forget, so GetMessageCache returns before the request
            // finishes.
            taskActon();
        }
        #endregion

        // ==================== 用户界面 ====================

        #region 用户注销
        /// <summary>
        /// 用户注销
        /// </summary>
        /// <param name="param"></param>
        public void UserLogOut(string param)
        {
            Task.Run(() =>
            {
                try
                {
                    EnumErrorCode code;
                    JObject jData;

                    string url = Config.ServerURL + "/chatopt/UserLogOut";
                    // The caller's JSON is forwarded unchanged as the body; malformed JSON throws,
                    // is logged, and the shutdown steps below never run.
                    HttpResult httpResult = HttpModule.HttpPost_WithAuth(url, JsonConvert.DeserializeObject(param));

                    code = EnumErrorCode.error;
                    jData = null;
                    // The server's result does not gate the shutdown: the UI-thread block below
                    // runs whenever the request itself returns without throwing.
                    if (httpResult.StatusCode == HttpStatusCode.OK)
                    {
                        jData = JsonConvert.DeserializeObject(httpResult.Html) as JObject;
                        if (jData != null)
                        {
                            code = (EnumErrorCode)CheckData.Check_Int(jData["errcode"]);
                        }
                    }

                    // 在UI线程清理WebSocket并退出
                    parentForm.InvokeOnUiThreadIfRequired(new Action(() =>
                    {
                        // 注销前：清理WebSocket
                        WebSocketManager.Current.Stop();

                        // 清理缓存
                        SessionCacheManager.Clear();

                        // 处理用户界面
                        parentForm.SysShutDown = true;
                        parentForm.Close();
                        // Close only closes the form; Application.Exit then ends the application's
                        // message loop.
                        Application.Exit();
                    }));
                }
                catch (Exception ex)
                {
                    LogHelper.Log("UserLogOut error: " + ex.ToString());
                }
            });
        }
        #endregion

        #region GetOperatorList - 获取客服列表（用于邀请）
        /// <summary>
        /// 获取客服列表（排除当前客服，可按名称筛选）
        /// </summary>
        public void GetOperatorList(string param, IJavascriptCallback javascriptCallback)
        {
            // This async lambda is an Action, so Task.Run(action) treats it as finished at its
            // first incomplete await and does not wait for the callback.
            Action action = async () =>
            {
              try
              {
                JObject jData = new JObject();
                EnumErrorCode code = EnumErrorCode.error;

                string key = param;
                int currentopid = Config.OperatorID;
                // Keeps other operators whose status is 1, 2 or 3; an empty key keeps them all,
                // and Contains is case-sensitive, so key "an" matches "Dan" but not "ANN".
                var operators = SettingCacheManager.GetOperatorList().Where(a => a.id != currentopid
                    && (a.status == 1 || a.status == 3 || a.status == 2)
                    && (string.IsNullOrEmpty(key) || a.operatorname.Contains(key)));

                // 构建返回 JSON
                var opList = operators.Select(a => new {
                    opId = a.id,
                    opname = a.operatorname
                }).ToArray();

                jData = JObject.FromObject(new { data = opList });
                code = EnumErrorCode.success;

                // jData always holds the "data" property set just above, even for an empty list,
                // so "code" is always added.
                if (jData.Count > 0)
                {
                    jData.Add("code", code == EnumErrorCode.success ? 0 : 1);
                }

                // Output is indented JSON such as {"data":[{"opId":5,"opname":"Dan"}],"code":0},
                // spread over several lines.
                await (Task)javascriptCallback.ExecuteAsync(JsonConvert.SerializeObject(jData, Formatting.Indented));
              }
              catch (Exception ex)
              {
                LogHelper.Log("GetOperatorList error: " + ex.ToString());
              }
            };
            Action taskActon = async () =>
            {
                await Task.Run(action);
            };
            taskActon();
        }
        #endregion
    }
}
