using System;

namespace LandaTix.Code.Models
{
    /// <summary>
    /// One chat message in a conversation. sessionid and visitorid tie it to its conversation and
    /// visitor, and msgtype decides which side or kind of row it shows as.
    /// </summary>
    public class ChatMessageItem
    {
        /// <summary>
        /// id
        /// </summary>
        public long id { get; set; }

        /// <summary>
        /// 会话编号
        /// </summary>
        public string sessionid { get; set; }

        /// <summary>
        /// 游客编号
        /// </summary>
        public string visitorid { get; set; }

        /// <summary>
        /// msgid
        /// </summary>
        public string msgid { get; set; }

        /// <summary>
        /// 内容
        /// </summary>
        public string content { get; set; }

        /// <summary>
        /// 消息类型 1左 2右 3中间 4系统新通知
        /// </summary>
        public int msgtype { get; set; }
        /// <summary>
        /// 消息内容类型
        /// </summary>
        public int contenttype { get; set; }

        /// <summary>
        /// createtime
        /// </summary>
        public DateTime createtime { get; set; }

        /// <summary>
        /// sender
        /// </summary>
        public string sender { get; set; }
        /// <summary>
        ///  receiver
        /// </summary>
        public string receiver { get; set; }
        /// <summary>
        ///  other
        /// </summary>
        public string other { get; set; }
        /// <summary>
        ///  interrupt
        /// </summary>
        public int interrupt { get; set; }
        /// <summary>
        ///  isnote
        /// </summary>
        public int isnote { get; set; }
        /// <summary>
        /// 翻译内容
        /// </summary>
        public string translate { get; set; }
        /// <summary>
        /// 是否已读1已读，0未读
        /// </summary>
        public int read { get; set; }

        public ChatMessageItem()
        {
            // Every new message starts as read (1). Code that builds an incoming unread message
            // must set read to 0 itself, or that message will not count as unread.
            read = 1;
        }
    }
}
