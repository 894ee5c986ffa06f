/*
 * Exposes methods that the page hosted in CefSharp calls to read and change chat state held in
 * in-process caches. Most methods read session, message, operator, group or quick-reply data from
 * the cache managers and turn it into JSON with Jsonify. They then either return the JSON string
 * or pass a JObject to the parent form's OnJSEvent, together with an event constant. Several
 * methods set AppGlobal.CurrentSelected, which records the chat that is open. Errors are shown in
 * a modal Dialog_OK, except in searchFastreply, which reports them through the JavaScript
 * callback; parentForm must be set before any method that uses it is called.
 */
using CefSharp;
using LandaTix.Code.Models;
using LandaTix.Code.Models.Message;
using LandaTix.Code.Socket;
using LandaTix.Forms;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace LandaTix.Code.JSObjects.Main
{
    /// <summary>
    /// JS交互对象
    /// </summary>
    public partial class JSMain
    {
        /// <summary>
        /// 父窗体
        /// </summary>
        private FMain parentForm = null;

        /// <summary>
        /// 加载会话
        /// </summary>
        /// <param name="id">聊天对象ID</param>
        public void loadCurrentSession(string id)
        {
            List<MessageItem> MessageArr = null;
            SessionItem Session = null;
            // BottomArr is true only when the session had unread messages, and it decides whether
            // the unread count is reset.
            bool BottomArr = false;

            try
            {
                //数据
                JObject data = new JObject();

                // The selection is set before the lookup and cleared again when no session exists,
                // so an unknown id leaves no chat selected.
                AppGlobal.CurrentSelected = id;
                MessageArr = null;

                Session = (SessionItem)SessionCacheManager.GetSessionItem(id);

                if (Session != null)
                {
                    BottomArr = Session.unread > 0;

                    if (BottomArr)
                    {
                        // Opening a session with unread greater than 0 resets the cached count to
                        // 0. The update is keyed by the session's visitorid, and it is skipped
                        // when the count is already 0.
                        SessionCacheManager.UpdateSessionItem(Session.visitorid, new Dictionary<string, object>() { { "unread", 0 } });
                    }

                    // Only messages whose visitorid equals the requested id are loaded.
                    MessageArr = MessageCacheManager.GetMessageList(o => o.visitorid == id, false);
                }
                else
                {
                    AppGlobal.CurrentSelected = string.Empty;
                }

                // The payload always carries id, and Sessiondata and MessageArr are null when no
                // session is cached; an unknown id yields id plus two nulls.
                data["id"] = id;
                data["Sessiondata"] = Session == null ? null : Jsonify(Session);
                data["MessageArr"] = MessageArr == null ? null : Jsonify(MessageArr);

                // Invoke runs OnJSEvent on the thread that owns the form and waits until it
                // finishes.
                this.parentForm.Invoke((Action)(() => { parentForm.OnJSEvent(AppConsts.JSLoadCurrentSession, data); }));
            }
            catch (Exception ex)
            {
                new Dialog_OK("loadCurrentSession错误：" + ex.ToString()).ShowDialog();
            }
        }

        /// <summary>
        /// 加载客服资料
        /// </summary>
        /// <param name="id">聊天对象ID</param>
        public string loadOperatorInfo(string id)
        {
            string Data = "";
            OperatorItem Opt = null;

            try
            {
                // Opening an operator's profile clears the selected chat.
                AppGlobal.CurrentSelected = string.Empty;

                // A non-numeric id makes Convert.ToInt32 throw, which goes to the catch and leaves
                // Data as the empty string.
                Opt = (OperatorItem)SettingCacheManager.GetOperatorItem(Convert.ToInt32(id));

                Data = (string)Jsonify(Opt);
            }
            catch (Exception ex)
            {
                new Dialog_OK("loadOperatorInfo错误：" + ex.ToString()).ShowDialog();
            }

            // The page gets an empty string whenever loading failed.
            return Data;
        }

        /// <summary>
        /// 邀请同事
        /// </summary>
        /// <param name="id"></param>
        public void inviteColleagueChat(string id)
        {
            // Task.Run returns at once, so the page does not wait for the invite, and an exception
            // inside the task does not reach this caller.
            Task.Run(() => { parentForm.InviteColleagueChat(id); });
        }

        /// <summary>
        /// 获取好友（和好友分组）
        /// </summary>
        public string getFriendlyObjects()
        {
            string Data = String.Empty;

            try
            {
                JObject jData = new JObject();
                // Deleted operators are left out here: SettingCacheManager.RemoveOperatorItem takes
                // them out of the cache, which holds no deleted status, so every cached operator is
                // listed, as refreshChatList sends them.
                List<OperatorItem> oList = SettingCacheManager.GetOperatorList();
                List<OperatorGroupItem> groupList = SettingCacheManager.GetGroupList();

                jData["operatorArr"] = Jsonify(oList);
                jData["group"] = Jsonify(groupList);
                // The friends list is kept as one string under the setting key "Friednds" and
                // passed through unchanged; saveFriendlyObjects writes the same key.
                jData["friends"] = Config.GetLocalSettingValue<string>("Friednds");
                jData["robotid"] = Config.RobotID.ToString();
                jData["robotname"] = Config.RobotName;
                // The combined object goes back to the page as a single JSON string.
                Data = (string)Jsonify(jData);
            }
            catch (Exception er)
            {
                new Dialog_OK("getFriendlyObjects错误：" + er.ToString()).ShowDialog();
            }
            return Data;
        }

        /// <summary>
        /// 加载转移列表
        /// </summary>
        public string loadTransferObjects(string key, int currentopid)
        {
            string Data = String.Empty;
            try
            {
                // The operator with id currentopid is always left out. An empty key keeps every
                // other operator, and otherwise an operator stays only when
                // UpperLower.IsExistIgnoreCase matches the key in its friendlyname or its
                // operatorname. For example, with currentopid 5, operator 5 is dropped even when
                // its name matches.
                List<OperatorItem> oList = SettingCacheManager.GetOperatorList(
                    o =>
                    {
                        if (string.IsNullOrEmpty(key))
                        {
                            return o.id != currentopid;
                        }
                        if (UpperLower.IsExistIgnoreCase(o.friendlyname, key))
                        {
                            return o.id != currentopid;
                        }
                        else if (UpperLower.IsExistIgnoreCase(o.operatorname, key))
                        {
                            return o.id != currentopid;
                        }
                        else
                        {
                            return false;
                        }
                    }
                );
                Data = (string)Jsonify(oList);
            }
            catch (Exception ex)
            {
                new Dialog_OK("loadTransferObjects错误：" + ex.ToString()).ShowDialog();
            }
            return Data;
        }

        /// <summary>
        /// 保存好友
        /// </summary>
        /// <param name="friends"></param>
        public void saveFriendlyObjects(string friends)
        {
            try
            {
                // The friends string is saved for the current Config.AccountID, and the result of
                // the save is shown to the user as a tip on the form.
                bool success = Config.UpdateLocalSetting(new Dictionary<string, string>() { { "Friednds", friends } }, Config.AccountID);
                this.parentForm.Invoke((Action)(() => { parentForm.LoadTip(success ? "保存成功" : "保存失败"); }));
            }
            catch (Exception ex)
            {
                new Dialog_OK("saveFriendlyObjects错误：" + ex.ToString()).ShowDialog();
            }
        }

        /// <summary>
        /// 刷新聊天列表
        /// </summary>
        public void refreshChatList()
        {
            List<SessionItem> SessionArr = null;
            try
            {
                JObject data = new JObject();
                // Operators, groups and friends are sent together with the sessions, so the page
                // can rebuild the chat list from one event.
                data["OperatorArr"] = Jsonify(SettingCacheManager.GetOperatorList());
                data["GroupArr"] = Jsonify(SettingCacheManager.GetGroupList());
                data["Friends"] = Config.GetLocalSettingValue<string>("Friednds");
                SessionArr = SessionCacheManager.GetSessionList(null, false);
                // Sessions are sent oldest first, ordered by createtime ascending.
                data["SessionArr"] = SessionArr == null ? null : Jsonify(SessionArr.OrderBy(o => o.createtime));
                this.parentForm.Invoke((Action)(() => { parentForm.OnJSEvent(AppConsts.JSRefreshChatList, data); }));
            }
            catch (Exception ex)
            {
                new Dialog_OK("saveFriendlyObjects错误：" + ex.ToString()).ShowDialog();
            }
        }

        /// <summary>
        /// Searches the quick replies cached in this process, not the server. An empty key returns
        /// the whole list; otherwise only replies whose content matches the key are returned. The
        /// keyword is echoed back to the page together with every group.
        /// </summary>
        public void fastreplySearch(string key)
        {
            try
            {
                JObject data = new JObject();
                data.Add("keyword", key);
                List<FastreplyGroupItem> FastreplyGroupArr = FastReplyCacheManager.GetFastreplyGroupList();
                List<FastreplyItem> FastreplyArr = string.IsNullOrEmpty(key)
                    ? FastReplyCacheManager.GetFastreplyList()
                    : FastReplyCacheManager.GetFastreplyList(o => UpperLower.IsExistIgnoreCase(o.content, key));
                // A null list from the cache is sent as null rather than as an empty array.
                data["FastreplyArr"] = FastreplyArr == null ? null : Jsonify(FastreplyArr);
                data["group"] = FastreplyGroupArr == null ? null : Jsonify(FastreplyGroupArr);
                this.parentForm.Invoke((Action)(() => { parentForm.OnJSEvent(AppConsts.JSLoadFastreply, data); }));
            }
            catch (Exception ex)
            {
                new Dialog_OK("fastreplySearch错误：" + ex.ToString()).ShowDialog();
            }
        }

        /// <summary>
        /// Queries the server through SocketProxy on a thread-pool task and returns at once, so the
        /// page receives its answer only through the callback.
        /// </summary>
        public void searchFastreply(IJavascriptCallback javascriptCallback,string key)
        {
            Task.Run(async ()=>{
              try {
                FastreplySearch param = new FastreplySearch()
                {
                    Key = key
                };
                ResultModel result = SocketProxy.Request(SocketCmd.fastreplySearch, param);
                // Any reply code other than ok is reported through Failure, with the numeric code
                // and the server's message.
                if (result.ReplyCode == ReplyCode.ok)
                {
                    // result.Data is converted to a List of FastreplyItem and then back to JSON
                    // for the callback.
                    List<FastreplyItem> data = Jsonify<List<FastreplyItem>>(result.Data);
                    javascriptCallback.ExecuteAsync(Jsonify(data));
                }
                else
                {
                    javascriptCallback.Failure((int)result.ReplyCode, result.Message);
                }
              }
              catch (Exception ex)
              {
                // An exception, from the request or from the conversion, reaches the page as its
                // HResult and message.
                javascriptCallback.Failure(ex.HResult, ex.Message);
              }
            });
        }

        public string getFastreply(string replyid)
        {
            string Data = String.Empty;

            try
            {
                // A non-numeric replyid throws, which goes to the catch and leaves the result
                // empty.
                FastreplyItem replyitem = (FastreplyItem)FastReplyCacheManager.GetFastreplyItem(Convert.ToInt32(replyid));
                // A reply that is not found also yields an empty string, so the page gets the same
                // value for a missing reply and for an error.
                Data = replyitem == null ? string.Empty : (string)Jsonify(replyitem);
            }
            catch (Exception ex)
            {
                new Dialog_OK("getFastreply错误：" + ex.ToString()).ShowDialog();
            }
            return Data;
        }
    }
}
