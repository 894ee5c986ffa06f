/*
 * Methods the browser page calls to reach the desktop side for message history, blacklist,
 * translation, pinning, undo and resend, CRM, chat evaluation, history export and leave messages.
 * Most of them marshal onto the parent form's UI thread with Invoke, copy their arguments into
 * shared instance fields (json, param, callback, jscb, javascriptCallback), and then hand the work
 * to a handler object held by the form. Translation, pinning, undo and export calls run on a
 * thread-pool task instead, some after a fixed delay, and reply by executing the JavaScript
 * callback. The shared fields hold only the latest call's arguments, so each call overwrites what
 * the previous one stored.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using LandaTix.Code;
using LandaTix.Code.Common;
using Mi;
using System.Windows.Forms;
using LandaTix.Code.Statics;
using LandaTix.Code.Converter;
using Mi.Extensions;
using LandaTix.Code.Statics;
using LandaTix.Code.GlobalVar;
using Mi.Media;
using CefSharp;
using LandaTix.Code.HTMLGUI;
using Newtonsoft.Json.Linq;

namespace LandaTix.Code.JSObjects.Main {
    /// <summary>
    /// JS和C#的主绑定对象
    /// </summary>
    public partial class JSMain {

        /// <summary>
        /// 加载消息
        /// </summary>
        /// <param name="callback"></param>
        /// <param name="visitorid"></param>
        public void loadMoreMessage(IJavascriptCallback callback, string visitorid,string sid) {
            // Control.Invoke blocks the calling browser thread until the UI thread has run the
            // action, so the request is issued and the loading indicator is shown before this
            // method returns.
            parentForm.Invoke(new Action(() => {
                var param = new {
                    visitorid = visitorid,
                    sid = sid
                };
                // The history request is routed through ReceiveData, keyed by the description
                // string of the method type, with visitorid and sid as its payload.
                ClientConfiguration.Instance.ReceiveData(MethodType.MessageHistroyGet.ToDescriptionString(), param);
                //回调前端方法
                this.callback = callback;
                parentForm.SetPageLoadingStatus(true);
            }));
        }

        /// <summary>
        /// 设置用户黑名单
        /// </summary>
        public void setBlackInfo(string json) {
            // Because Invoke is synchronous, the loading indicator is on and json is stored before
            // the blacklist post is queued below.
            parentForm.Invoke(new Action(() => {
                this.json = json;
                parentForm.SetPageLoadingStatus(true);
            }));
            ChatAPI.MultipleChatExecute(() => {
                // The raw JSON string is parsed into a JObject and posted under the "blacklist"
                // action; the loading indicator is cleared only after the post call returns.
                ChatAction.Post("blacklist", JObject.Parse(json));
                parentForm.SetPageLoadingStatus(false);
            });
        }

        /// <summary>
        /// 翻译文本
        /// </summary>
        /// <param name="json"></param>
        public void translateText(IJavascriptCallback javascriptCallback, string json) {
            // Runs on the thread pool so the browser thread is not held during translation, and
            // the result reaches the page only through the callback.
            Task.Run(async () => {
                this.json = json;
                this.javascriptCallback = javascriptCallback;
                dynamic obj = Mi2.Json.ParseDynamicJson(this.json);
                // Only the "context" property of the incoming JSON is translated, converted to a
                // string by Converter2.
                string text = Converter2.ToString(obj.context);
                await Task.Delay(ClientConstant.LoadingTimeDelayBind);
                // The source language is "auto" and the target comes from the local setting
                // TranslateLanguage, so changing that setting changes later translations without
                // any other change.
                string result = Translate.TextTranslate(text, "auto", Config.GetLocalSettingValue<string>("TranslateLanguage"));
                this.javascriptCallback.ExecuteAsync(result);
            });
        }

        /// <summary>
        /// 翻译消息
        /// </summary>
        /// <param name="javascriptCallback"></param>
        /// <param name="json"></param>
        public void translateMsg(IJavascriptCallback javascriptCallback, string json) {
            Task.Run(async () => {
                // Reads only the "key" property; unlike translateText, this method does not write
                // the shared json or callback fields.
                dynamic obj = Mi2.Json.ParseDynamicJson(json);
                string key = Converter2.ToString(obj.key);
                await Task.Delay(ClientConstant.LoadingTimeDelayBind);
                // The string ClientHelper.TranslateMsg returns for the key is what the page
                // receives through ExecuteAsync.
                string data = ClientHelper.TranslateMsg(key);
                javascriptCallback.ExecuteAsync(data);
            });
        }

        /// <summary>
        /// 设置访客置顶
        /// </summary>
        /// <param name="callback"></param>
        /// <param name="visitorid"></param>
        public void setTop(IJavascriptCallback callback, string visitorid) {
            Task.Run(async () => {
                // The request is passed as a dynamic anonymous object carrying requestType and
                // visitorid, which is the shape DoUpTop is handed.
                dynamic obj = new {
                    requestType = MethodType.STUpTop.ToDescriptionString(),
                    visitorid
                };
                await Task.Delay(ClientConstant.LoadingTimeDelayBind);
                STBussiness.Instance.DoUpTop(obj);
                // The sound plays after DoUpTop returns, using a path built from the client root
                // directory.
                SoundManager.Play(ClientConstant.RootDirectory + "Sound/SetTop.wav");
            });
        }

        /// <summary>
        /// 撤回消息
        /// </summary>
        /// <param name="javascriptCallback"></param>
        /// <param name="visitorid"></param>
        /// <param name="msgid"></param>
        public void undoMsg(IJavascriptCallback javascriptCallback, string visitorid, string msgid) {
            Task.Run(async () => {
                // Same visitorid/msgid payload as resendMsg, but sent from a background task after
                // the configured delay and keyed as STUndo.
                var param = new {
                    visitorid = visitorid,
                    msgid = msgid
                };
                await Task.Delay(ClientConstant.LoadingTimeDelayBind);
                ClientConfiguration.Instance.ReceiveData(MethodType.STUndo.ToDescriptionString(), param);
            });
        }

        /// <summary>
        /// 重发消息
        /// </summary>
        /// <param name="visitorid"></param>
        /// <param name="msgid"></param>
        public void resendMsg(string visitorid, string msgid) {
            // Unlike undoMsg, this runs synchronously on the calling thread, with no Invoke and no
            // delay, keyed as STSend.
            var param = new {
                visitorid = visitorid,
                msgid = msgid
            };
            ClientConfiguration.Instance.ReceiveData(MethodType.STSend.ToDescriptionString(), param);
        }

        /// <summary>
        /// 给已阅消息打标
        /// </summary>
        /// <param name="msgid">已阅的消息id</param>
        public void setMsgReaded(string msgid) {
            // Any exception from the cache update is caught and logged, so a failed read mark
            // never propagates back into the JavaScript call.
            try {
                // Writes read 1 into the cached message with this id.
                MessageCacheManager.UpdateMessageItem(msgid, new Dictionary<string, object>() { { Message_Field.read.ToString(), 1 } });
            }
            catch (Exception ex) {
                LogHelper.Log("【errror】更新消息已读状态异常：" + ex.ToString());
            }
        }

        /// <summary>
        /// CRM准备就绪
        /// </summary>
        /// <param name="param"></param>
        public void crmReady(string param) {
            // The form's CRM handlers are initialised first, and the CRM resources are loaded
            // after them, all on the UI thread.
            parentForm.Invoke(new Action(() => {
                this.param = param;
                parentForm.InitCrmDispose();
                CrmResourceMgt.LoadCrmResource();
            }));
        }

        /// <summary>
        /// CRM获取客户列表
        /// </summary>
        /// <param name="param"></param>
        public void crmGetCustomers(string param) {
            parentForm.Invoke(new Action(() => {
                this.param = param;
                parentForm.crmCustomerDispose.Init();
            }));
        }

        /// <summary>
        /// CRM批量同步客户信息
        /// </summary>
        /// <param name="param"></param>
        public void crmBatchUpdate(IJavascriptCallback jscb, string param) {
            // When the callback cannot execute or param is empty or whitespace, nothing happens
            // and the page gets no reply.
            if (jscb.CanExecute && !string.IsNullOrWhiteSpace(param)) {
                parentForm.Invoke(new Action(() => {
                    this.param = param;
                    this.jscb = jscb;
                    // The callback is passed straight to the customer handler, which is
                    // responsible for answering the page.
                    parentForm.crmCustomerDispose.BathUpdate(jscb, param);
                }));
            }
        }

        /// <summary>
        /// CRM单个客户信息更新
        /// </summary>
        /// <param name="param"></param>
        public void crmSingleUpdate(IJavascriptCallback jscb, string param) {
            // Same guard as the batch update: an unusable callback or blank param makes the call a
            // silent no-op.
            if (jscb.CanExecute && !string.IsNullOrWhiteSpace(param)) {
                parentForm.Invoke(new Action(() => {
                    this.param = param;
                    this.jscb = jscb;
                    parentForm.crmDetailDispose.SingleUpdate(jscb, param);
                }));
            }
        }

        /// <summary>
        /// CRM新建客户
        /// </summary>
        /// <param name="param"></param>
        public void crmAddCustomer(IJavascriptCallback jscb, string param) {
            // Same guard again; the new customer data goes to the customer-list handler, not the
            // detail handler.
            if (jscb.CanExecute && !string.IsNullOrWhiteSpace(param)) {
                parentForm.Invoke(new Action(() => {
                    this.param = param;
                    this.jscb = jscb;
                    parentForm.crmCustomerDispose.AddCustomer(jscb, param);
                }));
            }
        }

        /// <summary>
        /// CRM单个客户信息主动获取
        /// </summary>
        /// <param name="param"></param>
        public void crmGetSingleCustomer(string param) {
            // The raw param string is handed to the follow handler's Init, which does the
            // single-customer fetch.
            parentForm.Invoke(new Action(() => {
                this.param = param;
                parentForm.crmFollowDispose.Init(param);
            }));
        }

        /// <summary>
        /// CRM添加跟进记录
        /// </summary>
        /// <param name="param"></param>
        public void crmAddFollow(string param) {
            parentForm.Invoke(new Action(() => {
                this.param = param;
                parentForm.crmFollowRecordDispose.AddFollow(param);
            }));
        }

        /// <summary>
        /// 评价
        /// </summary>
        public void chatEvaluate(string json, IJavascriptCallback callback) {
            // Only this method and the leave-message methods also check the callback for null
            // before checking CanExecute.
            if (callback != null && callback.CanExecute) {
                parentForm.Invoke(new Action(() => {
                    this.callback = callback;
                    this.json = json;
                    parentForm.chatEvaluateDispose.Send(json, callback);
                }));
            }
        }

        /// <summary>
        /// 历史记录端设置表头
        /// </summary>
        /// <param name="param"></param>
        public void historySetTableHeader(string param, IJavascriptCallback callback) {
            // No CanExecute check here; the callback is forwarded to the history window handler as
            // given.
            parentForm.Invoke(new Action(() => {
                this.param = param;
                this.callback = callback;
                parentForm.hiswinDispose.SetHeader(param, callback);
            }));
        }

        /// <summary>
        /// 获取导出历史列表
        /// </summary>
        /// <param name="callback"></param>
        /// <param name="json"></param>
        public void getsessionlist(string callback, string json) {
            // Here the callback is a plain string rather than an IJavascriptCallback, and it is
            // passed on unchanged to GetList.
            parentForm.Invoke(new Action(() => {
                this.json = json;
                parentForm.exphisDispose.GetList(callback, json);
            }));
        }

        /// <summary>
        /// 导出消息记录
        /// </summary>
        /// <param name="callback"></param>
        /// <param name="json"></param>
        public void exporthistory(IJavascriptCallback callback, string json) {
            // The export runs on a thread-pool task without Invoke, so ExportHistory is called off
            // the UI thread and no shared field is written.
            Task.Run(() => {
                parentForm.exphisDispose.ExportHistory(json, callback);
            });
        }

        /// <summary>
        /// 查询导出状态
        /// </summary>
        /// <param name="callback"></param>
        /// <param name="json"></param>
        public void exportstatus(IJavascriptCallback callback, string json) {
            // Same pattern as exporthistory: a background call with the JSON and callback passed
            // straight through.
            Task.Run(() => {
                parentForm.exphisDispose.ExportStatus(json, callback);
            });
        }

        /// <summary>
        /// 历史记录查询状态
        /// </summary>
        /// <param name="callback"></param>
        /// <param name="json"></param>
        public void getstatus(IJavascriptCallback callback, string json) {
            // The status query goes to the history window handler rather than the export handler,
            // again from a background task.
            Task.Run(() => {
                parentForm.hiswinDispose.GetStatus(json, callback);
            });
        }

        /// <summary>
        /// 删除指定导出记录
        /// </summary>
        /// <param name="callback"></param>
        /// <param name="json"></param>
        public void delstatus(string callback, string json) {
            // As in getsessionlist, the callback is a string name passed to the export handler
            // rather than executed here.
            parentForm.Invoke(new Action(() => {
                this.json = json;
                parentForm.exphisDispose.DelExpRecord(callback, json);
            }));
        }

        /// <summary>
        /// 获取留言信息
        /// </summary>
        /// <param name="callback"></param>
        /// <param name="param"></param>
        public void leaveGetLeaveMsg(IJavascriptCallback callback, string param) {
            // Leave-message calls are dropped when the callback is null or cannot execute;
            // otherwise the handler receives param and the callback.
            if (callback != null && callback.CanExecute) {
                parentForm.Invoke(new Action(() => {
                    this.callback = callback;
                    this.param = param;
                    parentForm.leavemsgDispose.GetLeaveMsg(param, callback);
                }));
            }
        }

        /// <summary>
        /// 更新留言状态
        /// </summary>
        /// <param name="callback"></param>
        /// <param name="param"></param>
        public void leaveUpdateLeaveMsg(IJavascriptCallback callback, string param) {
            // Same guard and UI-thread marshalling as leaveGetLeaveMsg, routed to UpdateLeaveMsg.
            if (callback != null && callback.CanExecute) {
                parentForm.Invoke(new Action(() => {
                    this.callback = callback;
                    this.param = param;
                    parentForm.leavemsgDispose.UpdateLeaveMsg(param, callback);
                }));
            }
        }

        /// <summary>
        /// 批量标记留言已处理
        /// </summary>
        /// <param name="callback"></param>
        /// <param name="param"></param>
        public void leaveMarkAllDispose(IJavascriptCallback callback, string param) {
            // The batch variant forwards the same param and callback to UpdateAllLeaveMsg.
            if (callback != null && callback.CanExecute) {
                parentForm.Invoke(new Action(() => {
                    this.callback = callback;
                    this.param = param;
                    parentForm.leavemsgDispose.UpdateAllLeaveMsg(param, callback);
                }));
            }
        }
    }
}
