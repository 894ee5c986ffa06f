/*
 * Bridges calls from the embedded browser page to the chat client, covering sending files, voice,
 * screenshots and image-text links, accepting, transferring and closing sessions, evaluation and
 * customer data. Most methods wrap their work in a parameterless Action and hand it to
 * ChatAPI.MultipleChatExecute instead of doing it inline. File and voice sending follow the
 * Config.Compress switch, choosing either the zip upload path or the plain upload path in SendAPI,
 * and both paths call back into sendSingleFile or sendSingleVoice for each session and file.
 * sendSingleFile then sends a file either as a video or as a plain file, depending on its
 * extension. The transfer methods parse their JSON into a TransferIntemConfigModel and silently
 * drop requests that lack the required ids. getEvaluateInfo is the only method that returns data
 * directly, as a JSON string.
 */
using CefSharp;
using LandaTix.Code.Common;
using LandaTix.Code.HTMLGUI;
using LandaTix.Code.Models;
using LandaTix.Forms;
using LandaTix.Code.HTMLGUI;
using LandaTix.Code.HTMLGUI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace LandaTix.Code.JSObjects.Main
{
    public partial class JSMain
    {
        /// <summary>
        /// 发送文件
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void sendFile(string json, int isnote = 0)
        {
            #region 操作方法

            //调用合并转发文件方法
            Action action = () =>
            {
                // With compression on, the zip uploader gets two callbacks: the first receives the
                // original file and a temp file and forwards the original, while the second
                // receives only the temp file and forwards that; both end in sendSingleFile, so
                // the extension check applies to whichever path is passed.
                if (Config.Compress == ConstString.OPT_COMPRESS_ON)
                {
                    SendAPI.ZipUploadFilesFromJson(json,
                        (session, file, tempfile) => sendSingleFile(session, file, isnote),
                        (session, tempfile) => sendSingleFile(session, tempfile, isnote));//合并转发文件
                }
                else
                {
                    // Without compression there is one callback, and each session and file pair
                    // taken from the JSON goes straight to sendSingleFile.
                    SendAPI.UploadFilesFromJson(json,
                        (session, file) => sendSingleFile(session, file, isnote));//无须合并转发文件
                }
            };

            #endregion

            // The whole branch runs inside the queued action, so Config.Compress is read when the
            // action runs, not when sendFile is called.
            ChatAPI.MultipleChatExecute(action);
        }

        /// <summary>
        /// 发送单个文件
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void sendSingleFile(SessionItem session, string file, int isnote = 0)
        {
            // The extension is lower-cased before the lookup, so for example "clip.MP4" gives
            // ".mp4" (with its dot) and is compared against SupportVideoFiles in that form.
            System.Action action_sf = () =>
            {
                //判断是否是视频文件
                if (SupportFileProvider.SupportVideoFiles.Contains(Path.GetExtension(file).ToLower()))
                {
                    // sendSingleVideo wraps its upload in a second ChatExecute, so a video passes
                    // through ChatExecute twice, once here and once inside it.
                    sendSingleVideo(session, file, isnote);
                }
                else
                {
                    //发送文件
                    OnSendFile(file, session, isnote);
                }
            };
            // Only the action is given; both remaining ChatExecute arguments are null.
            SendAPI.ChatExecute(action_sf, null, null);
        }

        /// <summary>
        /// 发送单个视频文件
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void sendSingleVideo(SessionItem session, string file, int isnote = 0)
        {
            // UploadVideo takes the file first and the session second, the reverse of this
            // method's parameter order.
            System.Action action_ssv = () => UploadVideo(file, session, isnote);
            SendAPI.ChatExecute(action_ssv, null, null);
        }

        /// <summary>
        /// 发送截屏
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void sendScreencut(string json)
        {
            // The try covers the Invoke call, which runs synchronously on parentForm's UI thread,
            // so an exception raised while opening the screenshot window comes back through Invoke
            // and is logged; a failure inside the later task is not caught here.
            try
            {
                parentForm.Invoke(new Action(() =>
                {
                    //调起截图窗口
                    SendAPI.SpawnScreenShotWindow((img) =>
                    {
                        //发送图片文件
                        Task.Factory.StartNew(() =>
                        {
                            // The captured image is sent on a thread-pool task, so the UI thread
                            // that ran the screenshot callback is not held while sending.
                            SendAPI.SendImageObj(img);
                        });
                    });
                }));
            }
            catch (Exception e)
            {
                // The failure is only logged; nothing is reported back to the page.
                LogHelper.Log(ChatColligate.SEND_PICTURE_FAILURE_TIP + e.ToString());
            }
        }

        /// <summary>
        /// 发送语音
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void sendVoice(string json, int isnote = 0)
        {
            #region 操作方法

            //调用合并转发文件方法
            Action action = () =>
            {
                // In the compressed branch, the second callback drops playlength and routes the
                // temp file through sendSingleFile, where it is sent as a video or as a plain file
                // by its extension, not as a voice message.
                if (Config.Compress == ConstString.OPT_COMPRESS_ON)
                {
                    SendAPI.ZipUploadVoicesFromJson(json,
                            (session, file, tempfile, playlength) => sendSingleVoice(session, file, playlength, isnote),
                            (session, tempfile, playlength) => sendSingleFile(session, tempfile, isnote));//合并转发语音
                }
                else
                {
                    // The plain path passes each voice's playlength on to sendSingleVoice together
                    // with the session and file.
                    SendAPI.UploadVoicesFromJson(json,
                          (session, file, playlength) => sendSingleVoice(session, file, playlength, isnote));//无须合并转发语音
                }
            };

            #endregion

            ChatAPI.MultipleChatExecute(action);
        }

        /// <summary>
        /// 发送图文链接
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void sendImgTxtLink(string json, int isnote = 0)
        {
            // The raw JSON and the isnote flag are passed through unparsed; SendImgTxtLinkObj
            // interprets them.
            System.Action action = () => SendAPI.SendImgTxtLinkObj(json, isnote);
            ChatAPI.MultipleChatExecute(action);
        }

        /// <summary>
        /// 发送多条图文链接
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void sendImgTxtLinks(string visitorid, string json, int isnote = 0)
        {
            // Unlike the single-link method, this variant also takes the visitor id as a separate
            // argument.
            System.Action action = () => SendAPI.SendImgTxtLinksObj(visitorid, json, isnote);
            ChatAPI.MultipleChatExecute(action);
        }

        /// <summary>
        /// 接受会话
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void acceptChat(string visitorid)
        {
            System.Action action = () => ChatAction.acceptChat(visitorid);
            ChatAPI.MultipleChatExecute(action);
        }

        /// <summary>
        /// 拒绝会话
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void rejectChat(string visitorid)
        {
            System.Action action = () => ChatAction.rejectChat(visitorid);
            ChatAPI.MultipleChatExecute(action);
        }

        /// <summary>
        /// 转接会话
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void transferChat(string json)
        {
            // DeserializeObject returns null for the JSON literal null, and the static Equals
            // check below then exits early.
            JObject obj = JsonConvert.DeserializeObject<JObject>(json);
            string visitorid;

            if (!bool.Equals(obj, null))
                visitorid = (string)obj[ChatColligate.VISITORID];
            else
                return;

            // A missing OPID key gives a null token, which Convert.ToInt32 turns into 0, so the
            // check below rejects it instead of throwing.
            var model = new TransferIntemConfigModel
            {
                visitorid = visitorid,
                opid = Convert.ToInt32(obj[ChatColligate.OPID]),
                remark = (string)obj[ChatColligate.REMARK]
            };

            // An invalid request is dropped without logging or any reply to the page.
            if (string.IsNullOrWhiteSpace(model.visitorid) || model.opid == 0)
            {
                return;
            }

            System.Action action = () => ChatAction.transferChat(model);
            ChatAPI.MultipleChatExecute(action);
        }

        /// <summary>
        /// 获取转接会话对象
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void loadTransferOutObjects(string targetid)
        {
            System.Action action = () => CEFMgr.loadTransferOutObjects(targetid);
            ChatAPI.MultipleChatExecute(action);
        }

        /// <summary>
        /// 转出会话
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void transferOutChat(string json)
        {
            JObject obj = JsonConvert.DeserializeObject<JObject>(json);
            if (bool.Equals(obj, null))
                return;

            // This uses the same parsing as transferChat but adds targetid, which also becomes 0
            // when its key is absent.
            var model = new TransferIntemConfigModel
            {
                visitorid = (string)obj[ChatColligate.VISITORID],
                opid = Convert.ToInt32(obj[ChatColligate.OPID]),
                targetid = Convert.ToInt32(obj[ChatColligate.TARGETID]),
                remark = (string)obj[ChatColligate.REMARK]
            };
            // All three ids must be present: a blank visitor id, or an opid or targetid of 0, ends
            // the call silently.
            if (string.IsNullOrWhiteSpace(model.visitorid) || model.opid == 0 || model.targetid == 0)
            {
                return;
            }

            System.Action action = () => ChatAction.turnOutChat(model);
            ChatAPI.MultipleChatExecute(action);
        }

        /// <summary>
        /// 直接接入会话
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void directChat(string visitorid)
        {
            // Direct and invited sessions go through ChatAPI, while accept, reject, transfer and
            // close go through ChatAction.
            System.Action action = () => ChatAPI.DirectChat(visitorid);
            ChatAPI.MultipleChatExecute(action);
        }

        /// <summary>
        /// 邀请会话
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void inviteChat(string visitorid)
        {
            System.Action action = () => ChatAPI.InviteChat(visitorid);
            ChatAPI.MultipleChatExecute(action);
        }

        /// <summary>
        /// 快速邀请会话
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void fastInviteChat(string json)
        {
            // The JSON is passed through unparsed to ChatAPI.FastInviteChat.
            System.Action action = () => ChatAPI.FastInviteChat(json);
            ChatAPI.MultipleChatExecute(action);
        }

        /// <summary>
        /// 邀请评价服务
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void inviteScore(string json)
        {
            System.Action action = () => ChatAPI.InvitationScore(json);
            ChatAPI.MultipleChatExecute(action);
        }

        /// <summary>
        /// 关闭会话
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void closeChat(string visitorid)
        {
            System.Action action = () => ChatAction.closeChat(visitorid);
            ChatAPI.MultipleChatExecute(action);
        }

        /// <summary>
        /// 评价会话
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void evaluateChat(string json)
        {
            System.Action action = () => ChatAPI.CustomerEvaluation(json);
            ChatAPI.MultipleChatExecute(action);
        }

        /// <summary>
        /// 获取会话评价信息
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string getEvaluateInfo(string visitorid)
        {
            // An empty string is the result when no cached session matches the visitor id or when
            // an exception occurs, so the page must treat an empty string as "no data".
            var json = string.Empty;
            try
            {
                // Only the local session cache is consulted; no request is made here.
                var session = SessionCacheManager.GetSessionItem(visitorid);
                if (session != null)
                {
                    JObject body = new JObject();
                    // The body carries exactly two fields, the session's line type id and its
                    // current operator id, keyed by the ChatColligate names.
                    body.Add(ChatColligate.LINETYPEID, session.linetypeid);
                    body.Add(ChatColligate.OPID, session.currentoperatorid);
                    json = Jsonify(body);
                }
            }
            catch (Exception e)
            {
                LogHelper.Log(ChatColligate.GET_CHAT_ASSESSMENT_TIP + e.ToString());
            }
            return json;
        }

        /// <summary>
        /// 客户信息储存
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void saveCustomerInfo(string json)
        {
            // The customer JSON is forwarded unparsed to CEFMgr.saveCustomerInfo.
            System.Action action = () => CEFMgr.saveCustomerInfo(json);
            ChatAPI.MultipleChatExecute(action);
        }

        /// <summary>
        /// 获取CRM客户信息
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void getCRMInfo(IJavascriptCallback callback, string visitorid)
        {
            // The JavaScript callback is handed on unchanged; this method returns nothing, so any
            // CRM result for the page can only arrive through that callback.
            System.Action action = () => CEFMgr.getCRMInfo(callback, visitorid);
            ChatAPI.MultipleChatExecute(action);
        }
    }
}
