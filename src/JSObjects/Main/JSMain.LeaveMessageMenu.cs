/*
 * Exposes operations that the browser page calls through CefSharp, each answering, where a
 * callback is given, with a string passed to IJavascriptCallback.ExecuteAsync, usually serialized
 * JSON. Most methods leave the calling thread with Task.Run and reach the window through
 * parentForm.Invoke, which blocks until the delegate has run on the form's thread. Customer and
 * quick-reply lookups go through parentForm.panel_left, window and account actions go to
 * parentForm.panel_top, and server calls use HttpModule.HttpPost_WithAuth against
 * Config.ServerURL. Several methods send no reply at all when a lookup returns null or an
 * exception is caught.
 */
using CefSharp;
using System;
using System.Threading.Tasks;
using System.Management;
using LandaTix.Forms;
using LandaTix.Code.Helpers;
using Newtonsoft.Json;
using LandaTix.Code.Common;
using LandaTix.Code.Models;
using Newtonsoft.Json.Linq;
using LandaTix.Code.Enums;
using System.Net;
using System.Web;

namespace LandaTix.Code.JSObjects.Main
{
    public partial class JSMain
    {
        #region 客户管理


        /// <summary>
        /// Finds the chat customer for param, posts its visitorid to /client/getSingleCustomer and
        /// replies with one of three shapes: a non-success server code or any exception gives code
        /// error plus the locally held remarks; a JSON object under "data" gives code 0 plus that
        /// object as "customer"; a missing or non-object "data" gives code success, an empty "data"
        /// object and the remarks. No reply is sent when the lookup or the callback is null.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void leaveGetSingleCustomer(IJavascriptCallback callback, String param)
        {
            System.Threading.Tasks.Task.Run(new Action(() =>
            {
                // 获取用户备注
                FCustomerInfo jmdata = null;
                // Invoke blocks this task until the lookup has run on the form's thread, so jmdata
                // is already assigned when the null check below reads it.
                parentForm.Invoke(new Action(() =>
                {
                    jmdata = parentForm.panel_left.GetChatMissation(param);
                }));
                if (jmdata != null)
                {
                    if (null != callback)
                    {
                        // A foreground thread keeps the process running until the HTTP round trip
                        // and the reply have finished.
                        new System.Threading.Thread(() =>
                        {
                            CommonClass.Log(jmdata.ui.visitorid.ToString() + "----" + jmdata.GetRemarks(0));
                            try
                            {
                            JObject jstemp = new JObject();
                            jstemp.Add("visitorid", jmdata.ui.visitorid);
                            // The response body is parsed as JSON, so a non-JSON body, or a
                            // missing or non-numeric "code", throws and ends in the catch block.
                            string result = HttpModule.HttpPost_WithAuth(Config.ServerURL+"/client/getSingleCustomer", jstemp.ToString()).Html;
                            JObject jobj = JObject.Parse(result);
                            EnumErrorCode resultcode = (EnumErrorCode)int.Parse(jobj["code"].ToString());

                            JObject jobjact = new JObject();
                            if (EnumErrorCode.success != resultcode)
                            {
                                jobjact.Add("code", (int)EnumErrorCode.error);
                                jobjact.Add("remarks", jmdata.GetRemarks(0));
                                if (null != callback) { callback.ExecuteAsync(jobjact.ToString()); }
                                return;
                            }
                            else
                            {
                                // The "as" cast yields null when "data" is missing, JSON null or
                                // an array, which selects the empty-data branch.
                                JObject objdata = jobj["data"] as JObject;
                                if (null != objdata)
                                {
                                    jobjact.Add("code", (int)0);
                                    jobjact.Add("customer", objdata);
                                    if (null != callback) { callback.ExecuteAsync(jobjact.ToString()); }
                                    return;
                                }
                                else
                                {
                                    jobjact.Add("code", (int)EnumErrorCode.success);
                                    jobjact.Add("data", new JObject());
                                    jobjact.Add("remarks", jmdata.GetRemarks(0));
                                    if (null != callback) { callback.ExecuteAsync(jobjact.ToString()); }
                                    return;
                                }
                            }
                            }
                            catch (Exception ex)
                            {
                                // The error reply still carries the local remarks, so the page can
                                // show them when the server call fails.
                                CommonClass.Log("leaveGetSingleCustomer:" + ex.ToString());
                                JObject jerr = new JObject();
                                jerr.Add("code", (int)EnumErrorCode.error);
                                jerr.Add("remarks", jmdata.GetRemarks(0));
                                callback.ExecuteAsync(jerr.ToString());
                            }
                        }) { IsBackground = false }.Start();
                        return;
                    }
                }
            }));
        }
        /// <summary>
        /// Unlike the previous method, the lookup by visitor id runs directly on the pool thread
        /// rather than through Invoke. The reply pairs the customer's session id with the
        /// configured access id; an unknown visitor gets no reply.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void leaveGetSession(IJavascriptCallback callback, String param)
        {
            System.Threading.Tasks.Task.Run(new Action(() =>
            {
                
                    //用户会话
                    FCustomerInfo customer = parentForm.panel_left.GetCustomerByVisitorId(param);
                    if (null != customer)
                    {
                        JObject searchthetime = new JObject();
                        searchthetime.Add("session_id", customer.SessionId);
                        searchthetime.Add("access_id", Config.USER_ACCESS_ID);
                        if (null != callback) { callback.ExecuteAsync(searchthetime.ToString()); }
                    }
                
            }));

        }

        /// <summary>
        /// Opens the customer details dialog modally on the form's thread. ShowDialog blocks until
        /// the dialog closes, so the empty-string callback tells the page that the dialog was
        /// closed, not whether anything was saved.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void leaveSaveCustormer(IJavascriptCallback callback, String param, string visitorid)
        {

            System.Threading.Tasks.Task.Run(new Action(() =>
            {
                parentForm.Invoke(new Action(() =>
                {
                    FCustomerDetails f = new FCustomerDetails(param, visitorid);
                    f.ShowDialog(parentForm);
                    callback.ExecuteAsync("");
                }));
            }));
        }


        /// <summary>
        /// Echoes param back once the chat customer is found. When ui.t is 0, MYvisitormessage runs
        /// first, before the reply. A missing customer or null callback gets no reply.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void leaveGetLeaveMessage(IJavascriptCallback callback, String param)
        {

            System.Threading.Tasks.Task.Run(new Action(() =>
            {
                FCustomerInfo jmdata=parentForm.panel_left.GetChatMissation(param);
                if (null != jmdata)
                {
                    if (null != callback)
                    {
                        if (jmdata.ui.t == 0)
                        {
                            jmdata.MYvisitormessage();
                        }
                        callback.ExecuteAsync(param);
                        return;
                    }
                }
            }));
        }
        #endregion

        #region 快捷回复

        /// <summary>
        /// 初始化时获取全部快捷回复
        /// </summary>
        /// <param name="callback"></param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void leaveLoadFastReply(IJavascriptCallback callback)
        {
            // Without a callback the page can run, loading the quick replies would have nowhere to
            // deliver its result.
            if (callback == null || !callback.CanExecute)
            {
                return;
            }
            System.Threading.Tasks.Task.Run(new Action(() =>
            {
                LoadFastreplyData(callback);
            }));
        }

        /// <summary>
        /// 搜索快捷回复
        /// </summary>
        /// <param name="callback"></param>
        /// <param name="key"></param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void leaveFastreplySearch(IJavascriptCallback callback, string key)
        {
            if (!callback.CanExecute)
            {
                return;
            }
            // The search text is passed unchanged to SearchFastreplyData, which also receives the
            // callback and answers through it.
            System.Threading.Tasks.Task.Run(new Action(() =>
            {
                SearchFastreplyData(key, callback);
            }));
        }

        /// <summary>
        /// Runs synchronously on the calling thread, with no Task.Run. The param JSON is
        /// deserialized and posted to /api/fastReply/fast_use. The reply always carries a "code"
        /// and a "data" field; exceptions are only logged and produce no reply.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void leaveFastreplySend(IJavascriptCallback callback, string param)
        {
            try
            {
                string url = Config.ServerURL + "/api/fastReply/fast_use";
                HttpResult r = HttpModule.HttpPost_WithAuth(url, JsonConvert.DeserializeObject(param));
                EnumErrorCode code = EnumErrorCode.error;
                JObject jdata = null;
                // The code stays error unless the status is 200 and the body parses to a JSON
                // object; for example, an HTTP 500 replies with code error and null data.
                if (r.StatusCode == HttpStatusCode.OK)
                {
                    jdata = JsonConvert.DeserializeObject(r.Html) as JObject;
                    if (jdata != null)
                    {
                        code = (EnumErrorCode)int.Parse(jdata["code"].ToString());
                    }
                }
                // The reply is sent from the form's thread, and Invoke holds the caller until it
                // has been queued.
                parentForm.Invoke(new Action(() =>
                {
                    if (null != callback)
                    {
                        JObject jresult = new JObject();
                        jresult.Add("code", (int)code);
                        jresult.Add("data", jdata);
                        callback.ExecuteAsync(jresult.ToString());
                    }
                }));
            }
            catch (Exception ex)
            {
                CommonClass.Log("leaveFastreplySend:" + ex.ToString());
            }
        }

        /// <summary>
        /// Looks up a quick reply by replyid and reports its access mode: stored accessway 0 gives
        /// enableStatus 0, accessway 2 gives enableStatus 1, and both parse Floger as the
        /// "accesswayStr" object. Any other accessway replies with an empty object. An unknown
        /// replyid gets no reply, and a non-numeric accesswaystr throws, so the error is only
        /// logged.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void leaveGetFastreplySend(IJavascriptCallback jscb, String accesswaystr, int replyid)
        {
            try
            {
                FastreplyItem item = parentForm.panel_left.GetFastreplysendByReplyid(replyid);
                if (item == null)
                {
                    return;
                }
                int accessway = Convert.ToInt32(accesswaystr);
                JObject jobj = new JObject();
                if ((int)item.jsondata["accessway"] == 0)
                {
                    jobj.Add("accesswayStr", JObject.Parse(item.Floger));
                    jobj.Add("enableStatus", 0);
                }
                else if ((int)item.jsondata["accessway"] == 2)
                {
                    jobj.Add("accesswayStr", JObject.Parse(item.Floger));
                    jobj.Add("enableStatus", 1);
                }
                parentForm.Invoke(new Action(() =>
                {
                    if (null != jscb) { jscb.ExecuteAsync(jobj.ToString()); }
                }));
            }
            catch (Exception ex)
            {
                CommonClass.Log("GetFastreplySend:" + ex.ToString());
            }
        }
        #endregion

        #region 底层交互
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void leaveGetParameter(IJavascriptCallback jscb, String param)
        {
            // Empty input and a callback the page can no longer run are both dropped without a
            // reply.
            if (!jscb.CanExecute || string.IsNullOrEmpty(param))
            {
                return;
            }
            // Echoes param back unchanged from a pool thread.
            System.Threading.Tasks.Task.Run(new Action(() =>
            {
                jscb.ExecuteAsync(param);
            }));
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void leaveSendImage(IJavascriptCallback jscb, String param)
        {
            // Echoes param back unchanged, null or empty values included, whenever a callback is
            // given.
            System.Threading.Tasks.Task.Run(new Action(() =>
            {
                if (null != jscb)
                {
                    jscb.ExecuteAsync(param);
                }
            }));
        }
        #endregion

        #region 菜单区
        //windowstate 0:最大化  1:最小化 2:复原
        public void setWindowState(String data)
        {
            try
            {
                var result = data.ToString();
                // Null or non-numeric data throws and is only logged; any parsed integer is passed
                // on without a range check.
                var state = int.Parse(result);
                parentForm.Invoke(new Action(() =>
                {
                    parentForm.panel_top.SetWindowState(state);
                }));
            }
            catch (Exception ex)
            {
                CommonClass.Log("setWindowState:" + ex.ToString());
            }
        }

        /// <summary>
        /// Forwards the form name to the top panel on the form's thread; failures, including those
        /// from Invoke, are only logged.
        /// </summary>
        public void openForm(String name)
        {
            try
            {
                parentForm.Invoke(new Action(() =>
                {
                    parentForm.panel_top.ShowForm(name);
                }));
            }
            catch (Exception ex)
            {
                CommonClass.Log("openForm:" + ex.ToString());
            }
        }
        #endregion

        #region 设置区
        /// <summary>
        /// Does nothing until Config.LoadOK is true. Otherwise it runs BindFrm on a further pool
        /// thread and writes the login log line only after BindFrm has completed.
        /// </summary>
        public void ready()
        {
            System.Threading.Tasks.Task.Run(new Action(async () =>
            {
                if (Config.LoadOK == false)
                {
                    return;
                }

                await System.Threading.Tasks.Task.Run(new Action(BindFrm));

                CommonClass.Log("***登录OK***");

            }));
           
        }

        /// <summary>
        /// 闲忙操作
        /// </summary>
        /// <param name="status">状态</param>
        public void changeStatus(String status)
        {
                // This and the next four methods call Invoke directly on the caller's thread,
                // blocking it until the top panel has handled the action; they have no try/catch.
                parentForm.Invoke(new Action(() =>
                {
                    parentForm.panel_top.ChangeStatus(status);
                }));
        }

        /// <summary>
        /// 切换账号
        /// </summary>
        public void switchLogin()
        {
                parentForm.Invoke(new Action(() =>
                {
                    parentForm.panel_top.SwitchLogin();
                }));
        }

        /// <summary>
        /// 注销
        /// </summary>
        public void logout()
        {
                parentForm.Invoke(new Action(() =>
                {
                    parentForm.panel_top.Logout();
                }));
        }

        /// <summary>
        /// 退出
        /// </summary>
        public void exit()
        {
                parentForm.Invoke(new Action(() =>
                {
                    parentForm.panel_top.Exit();
                }));
        }

        /// <summary>
        /// 更换头像
        /// </summary>
        public void changeAvatar()
        {
                parentForm.Invoke(new Action(() =>
                {
                    parentForm.panel_top.ChangeAvatar();
                }));
        }

        /// <summary>
        /// 修改昵称
        /// </summary>
        /// <param name="name"></param>
        public void changeName(String name)
        {
                // This and the next two methods call the top panel from a pool thread without
                // Invoke, returning to the page at once; a null parentForm skips the call.
                System.Threading.Tasks.Task.Run(new Action(() =>
                {
                    if (parentForm != null)
                    {
                        parentForm.panel_top.ChangeNickName(name);
                    }
                }));
        }

        /// <summary>
        /// 技能组排序
        /// </summary>
        /// <param name="json"></param>
        public void updateOperatorInfo(String json)
        {
                System.Threading.Tasks.Task.Run(new Action(() =>
                {
                    if (parentForm != null)
                    {
                        parentForm.panel_top.UpdateOperatorInfo(json);
                    }
                }));
        }

        /// <summary>
        /// 修改个人资料
        /// </summary>
        /// <param name="oldpwd">旧密码</param>
        /// <param name="newpwd">新密码</param>
        public void changePassword(String oldpwd, String newpwd)
        {
                System.Threading.Tasks.Task.Run(new Action(() =>
                {
                    if (parentForm != null)
                    {
                        parentForm.panel_top.ChangePassword(oldpwd, newpwd);
                    }
                }));
        }

        /// <summary>
        /// 获取个人设置
        /// </summary>
        /// <param name="javascriptCallback">回调函数</param>
        public void getPersonalSettings(IJavascriptCallback javascriptCallback)
        {
                // The callback is awaited inside the pool task, so the caller returns before the
                // settings reach the page.
                System.Threading.Tasks.Task.Run(async () =>
                {
                    if (javascriptCallback != null)
                    {
                        // No reply is sent while LocalSettings is null; otherwise the whole
                        // settings object is serialized as JSON.
                        if (Config.LocalSettings != null)
                        {
                            await javascriptCallback.ExecuteAsync(Newtonsoft.Json.JsonConvert.SerializeObject(Config.LocalSettings));
                        }
                    }
                });
        }
        #endregion

    }
}
