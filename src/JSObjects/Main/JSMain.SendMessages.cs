/*
 * Connects calls from the embedded web page to native actions: quick replies, search, input state,
 * image encoding, message age and sending. The quick-reply methods find the reply in the cached
 * list by comparing its id as a string, and return silently when the reply or the session is
 * missing. Work that touches the form, such as running script or raising a JS event, is moved onto
 * the UI thread through parentForm.Invoke, and results go back to the page as serialized JSON. The
 * sending methods return at once and do their work on background threads, so the caller gets no
 * result from them.
 */
using LandaTix.Code.Common;
using LandaTix.Code.Enums;
using LandaTix.Code.JSObjects;
using LandaTix.Code.Models;
using LandaTix.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;

namespace LandaTix.Code.JSObjects.Main
{
    public partial class JSMain
    {
        #region 快捷回复

        /// <summary>
        /// 使用快捷回复
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void fastreplySend(string visitorid, string replyid)
        {
            try
            {
                // Ids are compared as strings, so replyid must match the id's ToString form
                // exactly. Find returns the first match, or null when none matches.
                FastreplyItem item = FastReplyCacheManager.GetFastreplyList().Find(a => a.id.ToString() == replyid);//查找快捷回复
                if (item == null)
                {
                    return;
                }
                SessionItem session = SessionCacheManager.GetSessionItem(visitorid);//获取会话
                if (session == null)
                {
                    return;
                }
                EnumErrorCode errorCode = EnumErrorCode.success;
                HttpResult result = null;
                Newtonsoft.Json.Linq.JObject obj = null;
                // These sources accept file, voice and app-card replies. Image-text links (type 4)
                // accept only sources 1, 2, 8 and 10, and type 1 accepts only sources 1 and 2.
                bool isAllSource = session.source == 1 || session.source == 2 || session.source == 4
                    || session.source == 6 || session.source == 8 || session.source == 10;
                // The content type decides which model the stored JSON content is deserialized
                // into, and types 0 and 2 go to any source. For example, a type 4 reply for a
                // session with source 4 falls through to the final else and returns without
                // telling the page anything.
                if (item.contenttype == 0)
                {
                    result = fastSend(session, item.content, "");
                }
                else if (item.contenttype == 1 && (session.source == 1 || session.source == 2))
                {
                    result = fastSend(session, item.content, "");
                }
                else if (item.contenttype == 2)
                {
                    result = fastSend(session, JsonConvert.DeserializeObject<ImageContentModel>(item.content), "");
                }
                else if (item.contenttype == 3 && isAllSource)
                {
                    result = fastSend(session, JsonConvert.DeserializeObject<FileContentModel>(item.content), "");
                }
                else if (item.contenttype == 4 && (session.source == 1 || session.source == 2 || session.source == 8 || session.source == 10))
                {
                    result = fastSend(session, JsonConvert.DeserializeObject<ImgTxtLinkContentModel>(item.content), "");
                }
                else if (item.contenttype == 5 && isAllSource)
                {
                    result = fastSend(session, JsonConvert.DeserializeObject<VoiceContentModel>(item.content), "");
                }
                else if (item.contenttype == 6 && isAllSource)
                {
                    result = fastSend(session, JsonConvert.DeserializeObject<AppCardContentModel>(item.content), "");
                }
                else
                {
                    return;
                }
                // Success needs HTTP 200. When the body parses to an object, it also needs an
                // error code equal to success. If the body does not parse, errorCode keeps its
                // success default, so a 200 alone counts as success.
                bool isSuccess = result.StatusCode == HttpStatusCode.OK;
                if (isSuccess)
                {
                    obj = result.JsonToObject<Newtonsoft.Json.Linq.JObject>();
                    if (obj != null)
                    {
                        errorCode = (EnumErrorCode)(int)obj[EncodedStrings.Get(11262)];
                    }
                }
                // Script must run on the form's thread, hence Invoke. The page gets visitorid and
                // replyid back so it can match this answer to its request.
                parentForm.Invoke(new System.Action(() =>
                {
                    parentForm.ExecuteJavascript(MessageJsHelper.CreateFastreplySend(JsonConvert.SerializeObject(new { visitorid, replyid, success = isSuccess && errorCode == EnumErrorCode.success, code = (int)errorCode })));
                }));
            }
            catch (Exception ex)
            {
                // Any failure here is logged and the page gets no reply. This includes bad stored
                // JSON, a non-numeric code in the response, or a fastSend that fails.
                LogHelper.Log(EncodedStrings.Get(50946) + ex);
            }
        }

        /// <summary>
        /// 快捷复制快捷回复
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void fastreplyCopy(string replyid)
        {
            try
            {
                FastreplyItem item = FastReplyCacheManager.GetFastreplyList().Find(a => a.id.ToString() == replyid);
                if (item == null)
                {
                    return;
                }
                // FastreplyCopyClick runs on the form's thread through Invoke. An unknown replyid
                // does nothing.
                parentForm.Invoke(new System.Action(() =>
                {
                    FastreplyCopyClick(item);
                }));
            }
            catch (Exception ex)
            {
                LogHelper.Log(EncodedStrings.Get(50992) + ex);
            }
        }

        /// <summary>
        /// 查看快捷回复
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void fastreplyView(string replyid)
        {
            try
            {
                FastreplyItem item = FastReplyCacheManager.GetFastreplyList().Find(a => a.id.ToString() == replyid);//查找快捷回复
                if (item == null)
                {
                    return;
                }
                // This uses the same lookup as the send path. The file opens on the form's thread,
                // and an unknown id is ignored.
                parentForm.Invoke(new System.Action(() =>
                {
                    openFile(item);
                }));
            }
            catch (Exception ex)
            {
                LogHelper.Log(EncodedStrings.Get(51038) + ex);
            }
        }

        #endregion 快捷回复

        /// <summary>
        /// 全局搜索
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void dialogSearch(string key)
        {
            try
            {
                Newtonsoft.Json.Linq.JObject data = new Newtonsoft.Json.Linq.JObject();
                data[EncodedStrings.Get(34616)] = key;

                List<SessionItem> sessions = null;
                List<OperatorItem> operators = null;
                bool hasOperatorPermission = false, hasSearchByContent = false;
                // An empty or null key skips every lookup, so both result fields are sent as null
                // rather than as empty arrays.
                hasSearchByContent = !string.IsNullOrEmpty(key);
                if (hasSearchByContent)
                {
                    // With this permission, the key must match a session address exactly. Without
                    // it, sessions match when their last message contains the key. Operators need
                    // an exact job number match either way.
                    hasOperatorPermission = PermissionHelper.CheckPermission(Config.RolePermission, EnumOperatorPermission.k9);
                    if (hasOperatorPermission)
                    {
                        sessions = SessionCacheManager.GetSessionList(s => s.address.Equals(key), false);
                    }
                    else
                    {
                        sessions = SessionCacheManager.GetSessionList(s => s.lastmsg.Contains(key), false);
                    }
                    operators = SettingCacheManager.GetOperatorList(o => o.jobnum.Equals(key));
                }

                // JArray.FromObject serializes the cached items as they are at this moment. The
                // event handler then receives the filled object on the UI thread.
                data[EncodedStrings.Get(42770)] = sessions == null ? null : JArray.FromObject(sessions);
                data[EncodedStrings.Get(50536)] = operators == null ? null : JArray.FromObject(operators);
                parentForm.Invoke(new System.Action(() =>
                {
                    parentForm.OnJSEvent(AppConsts.JSDialogSearch, data);
                }));
            }
            catch (Exception ex)
            {
                LogHelper.Log(EncodedStrings.Get(51084) + ex);
            }
        }

        /// <summary>
        /// 改变输入状态  0：截图  1：快捷回复 2:看图弹窗 3:选择文件弹窗 4:选择联系人/访客弹窗 5：发微信 6：企业微信
        /// </summary>
        /// <param name="state"></param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void changeInputState(int state)
        {
            // The value is stored as given, with no range check. The summary above lists the codes
            // it names.
            AppGlobal.IsInputState = state;
        }

        /// <summary>
        /// 获取图片base64
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string getBase64(string imgpath)
        {
            string imgbase64 = string.Empty;
            try
            {
                // A missing file, or any read error, gives an empty string rather than null. The
                // whole file is read into memory before encoding.
                bool isExitFile = System.IO.File.Exists(imgpath);
                if (isExitFile)
                {
                    imgbase64 = Convert.ToBase64String(System.IO.File.ReadAllBytes(imgpath));
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log(EncodedStrings.Get(51128) + ex);
            }
            return imgbase64;
        }

        /// <summary>
        /// Returns how many whole minutes lie between the synchronized current time and a message
        /// timestamp.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public int getMsgTimeSpan(string timestamp)
        {
            int timeSpan = 0;
            try
            {
                // The current time comes from SynchData ticks, not from the local clock.
                DateTime dtnow = new DateTime(SynchData.Ticks);
                DateTime dt = CheckData.ConvertToTime(Convert.ToInt64(timestamp));
                bool eq = dtnow.Equals(dt);
                if (!eq)
                {
                    TimeSpan span = dtnow - dt;
                    // The cast truncates toward zero. A message 90 seconds old gives TotalMinutes
                    // 1.5 and returns 1, while a timestamp ahead of the synced time gives a
                    // negative value.
                    timeSpan = (int)span.TotalMinutes;
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log(EncodedStrings.Get(51166) + ex);
                // A timestamp that is not a valid long, or that the conversion rejects, returns 0,
                // the same as an equal time.
                timeSpan = 0;
            }
            return timeSpan;
        }

        /// <summary>
        /// 发送消息
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void sendMsg(string json)
        {
            // This runs on the thread pool so the page call returns at once. sendMsg and sendText
            // share this same path.
            Task.Run(new System.Action(() =>
            {
                AddLocalMessageAndSendMessage(json);
            }));
        }

        /// <summary>
        /// 发送文本消息
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void sendText(string json)
        {
            Task.Run(new System.Action(() =>
            {
                AddLocalMessageAndSendMessage(json);
            }));
        }

        /// <summary>
        /// 发送图片
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void sendImageMessage(string json)
        {
            Task.Run(new System.Action(() =>
            {
                // UploadFilesFromJson gets a callback that takes a session and a file. This path
                // always uses the default isnote of 0, while sendPhoto passes its own flag.
                HTMLGUI.SendAPI.UploadFilesFromJson(json, (session, file) => sendSinglePhoto(session, file));
            }));
        }

        /// <summary>
        /// 贴图传图
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void sendPhoto(string json, int isnote = 0)
        {
            Task.Run(new System.Action(() =>
            {
                // isnote is captured by the lambda and passed on unchanged to every file sent for
                // this call.
                HTMLGUI.SendAPI.UploadFilesFromJson(json, (session, file) => sendSinglePhoto(session, file, isnote));
            }));
        }

        /// <summary>
        /// 截图发送消息
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void sendSinglePhoto(SessionItem session, string file, int isnote = 0)
        {
            // BeginInvoke starts Send_Image asynchronously so the upload callback does not wait
            // for it. Nothing here waits for or reads its outcome.
            new System.Action(() =>
            {
                Send_Image(session, file, isnote);
            }).BeginInvoke(null, null);
        }
    }
}
