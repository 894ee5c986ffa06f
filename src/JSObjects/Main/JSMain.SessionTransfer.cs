/*
 * Bridges chat-session actions from the embedded browser page to the server and reports each
 * result back to the page. Every method runs on a thread-pool task, posts an authenticated JSON
 * body to a path under Config.ServerURL, reads the numeric code from a JSON reply, and then calls
 * a JavaScript callback on the parent form's UI thread. AcceptSession and TransferSession first
 * look up the visitor in SessionCacheManager. GetSessionHistory posts only the target id.
 * Exceptions are logged and swallowed, so a failure produces no callback.
 */
using CefSharp;
using LandaTix.Code.Common;
using LandaTix.Code.Enums;
using LandaTix.Code.Models;
using LandaTix.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Threading.Tasks;
using System.Windows.Forms;
using CefSharp.WinForms.Internals;
using System.Net;

namespace LandaTix.Code.JSObjects.Main
{
    public partial class JSMain
    {
        /// <summary>
        /// 接受会话
        /// </summary>
        public void AcceptSession(string visitorid)
        {
            // Task.Run returns at once, so the calling thread does not wait on the HTTP round
            // trip. The page learns the outcome only through the JavaScript callback.
            Task.Run(() =>
            {
                try
                {
                    if (!string.IsNullOrEmpty(visitorid))
                    {
                        // An empty visitorid or a visitor missing from the cache posts nothing and
                        // fires no callback.
                        SessionItem session = SessionCacheManager.GetSessionItem(visitorid);
                        if (session != null)
                        {
                            string url = Config.ServerURL + "/smsg/joinsession";
                            HttpResult hr = HttpModule.HttpPost_WithAuth(url, new
                            {
                                accessway = session.accessway,
                                visitorid,
                            });
                            // Only HTTP 200 is parsed. Any other status leaves code at error and
                            // js at null.
                            bool success = hr.StatusCode == HttpStatusCode.OK;
                            EnumErrorCode code = EnumErrorCode.error;
                            JObject js = null;
                            if (success)
                            {
                                // If the body is not valid JSON, DeserializeObject throws and the
                                // catch below logs it. A JSON array or scalar makes the `as` cast
                                // yield null instead.
                                js = JsonConvert.DeserializeObject(hr.Html) as JObject;
                                if (js != null)
                                {
                                    code = (EnumErrorCode)CheckData.Check_Int(js[Consts.CODE]);
                                }
                            }

                            // ExecuteJavascript has to run on the form's UI thread, so the call is
                            // marshalled from the worker task. The page receives the cached
                            // session serialized with Consts.DateTimeConverter, not the server
                            // reply.
                            parentForm.InvokeOnUiThreadIfRequired(() =>
                            {
                                    parentForm.ExecuteJavascript($"OnSessionJoinRet({JsonConvert.SerializeObject(session, Formatting.None, Consts.DateTimeConverter)})");
                            });
                        }
                    }
                }
                catch (Exception ex)
                {
                    // The log text is prefixed with the method name so entries can be traced. No
                    // callback reaches the page after an exception.
                    LogHelper.Log("JSMain.AcceptSession:" + ex.ToString());
                }
            });
        }

        /// <summary>
        /// 转接会话
        /// </summary>
        public void TransferSession(string visitorid, int opid, int targetid, string remark)
        {
            Task.Run(() =>
            {
                try
                {
                    if (!string.IsNullOrEmpty(visitorid))
                    {
                        SessionItem session = SessionCacheManager.GetSessionItem(visitorid);
                        if (session != null)
                        {
                            string url = Config.ServerURL + "/smsg/transfersession";
                            HttpResult hr = HttpModule.HttpPost_WithAuth(url, new
                            {
                                accessway = session.accessway,
                                visitorid,
                                opid,
                                targetid,
                                remark
                            });
                            // As in AcceptSession, only a 200 reply is parsed for its code.
                            bool success = hr.StatusCode == HttpStatusCode.OK;
                            EnumErrorCode code = EnumErrorCode.error;
                            JObject data = null;
                            if (success)
                            {
                                data = JsonConvert.DeserializeObject(hr.Html) as JObject;
                                if (data != null)
                                {
                                    code = (EnumErrorCode)CheckData.Check_Int(data[Consts.CODE]);
                                }
                            }

                            parentForm.InvokeOnUiThreadIfRequired(() =>
                            {
                                // The callback takes no arguments, so the page gets no data from
                                // the transfer reply.
                                parentForm.ExecuteJavascript("OnSessionTransferRet()");
                            });
                        }
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.Log("JSMain.TransferSession:" + ex.ToString());
                }
            });
        }

        /// <summary>
        /// 请求会话历史
        /// </summary>
        public void GetSessionHistory(string targetid)
        {
            Task.Run(() =>
            {
                try
                {
                    string url = Config.ServerURL + "/smsg/gethistory";
                    HttpResult hr = HttpModule.HttpPost_WithAuth(url, new
                    {
                        targetid,
                    });
                    bool success = hr.StatusCode == HttpStatusCode.OK;
                    JObject data = null;
                    EnumErrorCode code = EnumErrorCode.error;
                    if (success)
                    {
                        data = JsonConvert.DeserializeObject(hr.Html) as JObject;
                        if (data != null)
                        {
                            code = (EnumErrorCode)CheckData.Check_Int(data[Consts.CODE]);
                        }
                    }
                    JObject ret = new JObject();
                    // History is read from data.DATA.HISTORY only when the code equals success;
                    // otherwise null is sent. For example, a 500 status gives null history, but
                    // the page still receives targetid. A success reply with no DATA key makes the
                    // second indexer throw, and that is logged with no callback.
                    ret.Add(Consts.HISTORY, code == EnumErrorCode.success ? data[Consts.DATA][Consts.HISTORY] : null);
                    ret.Add(Consts.TARGETID, targetid);
                    ret.Add(Consts.TYPE, 0);
                    parentForm.InvokeOnUiThreadIfRequired(() =>
                    {
                        // The reply object carries the history, the target id and a type of 0.
                        parentForm.ExecuteJavascript($"OnGetSessionHistoryRet({JsonConvert.SerializeObject(ret, Formatting.None, Consts.DateTimeConverter)})");
                    });
                }
                catch (Exception ex)
                {
                    // As above, the error is only logged, and the page's history request goes
                    // unanswered.
                    LogHelper.Log("JSMain.GetSessionHistory:" + ex.ToString());
                }
            });
        }
    }
}
