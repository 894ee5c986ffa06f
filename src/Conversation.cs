/*
 * Builds short previews of a conversation's last message and wraps chat messages into MessageItem
 * records. The MessageModel overload reads a text message's body from its JSON content and passes
 * it to the enum overload. That overload returns a bracketed placeholder for most content types,
 * or strips HTML from text and cuts it to 100 characters. BuildMessageItem stores the whole
 * ChatMessage as JSON in the item's content.
 */
using LandaTix.Code.Common;
using LandaTix.Code.Enums;
using LandaTix.Code.Models.Message;
using LandaTix.Code.Models.Message.Chat;
using Newtonsoft.Json;
using System;
using System.Text.RegularExpressions;

namespace LandaTix.Code
{
    /// <summary>
    /// 会话
    /// </summary>
    public static class Conversation
    {
        /// <summary>
        /// 获取最后一条消息
        /// </summary>
        /// <param name="msgtype">消息类型</param>
        /// <param name="contenttype">内容类型</param>
        /// <param name="content">消息内容</param>
        /// <returns></returns>
        public static string BuildLastMsg(EnumMsgType msgtype, EnumContentType contenttype, string content = null)
        {
            var _lastmsg = string.Empty;
            // Undo messages return the undo label before the content type is looked at, so every
            // content type gets the same preview here.
            if (msgtype == EnumMsgType.undomsg)
            {
                _lastmsg="[撤销了一条消息]";
                return _lastmsg;
            }
            // Location, appcard, template, txtlink, questions and txtlist give an empty preview,
            // as does any content type with no case, because _lastmsg starts empty.
            switch (contenttype)
            {
                case EnumContentType.form: _lastmsg = "[请填写表单]"; break;
                case EnumContentType.leaveform: _lastmsg = "[请填写留言表单]"; break;
                case EnumContentType.img: _lastmsg = "[图片]"; break;
                case EnumContentType.txt:
                    var hastxt = !string.IsNullOrEmpty(content) ? true : false;
                    if (hastxt)
                    {
                        // Strips tag markup so that only visible text stays in the preview.
                        content = Regex.Replace(content, @"<(\S*?)[^>]*>.*?|<.*? />", "");
                        content = Regex.Replace(content, @"<img[^>]*>", "[图片]");
                        // Tags are removed before HtmlToText runs, so the length check below
                        // counts converted text rather than markup.
                        content = CheckData.HtmlToText(content);
                        // A text of 250 characters keeps only its first 100; a text of 100 or
                        // fewer is kept whole.
                        if (content.Length > 100)
                        {
                            content = content.Substring(0, 100);
                        }
                    }
                    // Null or empty content skips the cleanup and is returned as it came, so a
                    // null text body gives a null preview.
                    _lastmsg = content;
                    break;
                case EnumContentType.@file: _lastmsg = "[文件]"; break;
                case EnumContentType.video: _lastmsg = "[视频]"; break;
                case EnumContentType.voice: _lastmsg = "[语音]"; break;
                case EnumContentType.imgtxt: _lastmsg = "[图文消息]"; break;
                case EnumContentType.imgtxtlink: _lastmsg = "[图文消息]"; break;
                case EnumContentType.location: _lastmsg = string.Empty; break;
                case EnumContentType.appcard: _lastmsg = string.Empty; break;
                case EnumContentType.template: _lastmsg = string.Empty; break;
                case EnumContentType.txtlink: _lastmsg = string.Empty; break;
                case EnumContentType.questions: _lastmsg = string.Empty; break;
                case EnumContentType.txtlist: _lastmsg = string.Empty; break;
            }
            return _lastmsg;
        }
        /// <summary>
        /// 获取最后一条消息
        /// </summary>
        /// <param name="model">消息模型</param>
        /// <returns></returns>
        public static string BuildLastMsg(MessageModel model)
        {
            string _lastmsg = null;
            // The stored integer is cast to the enum without a range check.
            var contenttype = (EnumContentType)model.contenttype;
            if (contenttype == EnumContentType.txt)
            {
                // Only text messages have their JSON body read, and only its content field is
                // used; for other types null is passed on.
                var m = Newtonsoft.Json.JsonConvert.DeserializeObject<TextMessage>(model.content);
                _lastmsg = m.content;
            }
            _lastmsg = BuildLastMsg((EnumMsgType)model.msgtype, contenttype, _lastmsg);
            return _lastmsg;
        }
        /// <summary>
        /// 构建消息
        /// </summary>
        /// <param name="msgtype">消息类型</param>
        /// <param name="msg">消息体</param>
        /// <param name="state">消息状态</param>
        /// <returns></returns>
        public static MessageItem BuildMessageItem(EnumMsgType msgtype, ChatMessage msg, int state = 1)
        {
            //获取消息对应的信息
            MessageItem item = new MessageItem();
            item.msgtype = (int)msgtype;//消息类型
            item.contenttype = msg.contenttype;//内容类型 
            // The full ChatMessage is serialized, so content holds every field and not just the
            // text.
            item.content = Newtonsoft.Json.JsonConvert.SerializeObject(msg);//消息内容
            item.visitorid = msg.visitorid;//访客UID
            item.sessionid = msg.sessionid;//会话标识
            item.sender = msg.sender;
            // When the caller gives no state, the item gets a state of 1.
            item.state = state;

            //返回消息
            return item;
        }
    }
}
