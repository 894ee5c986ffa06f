using System;
using LandaTix.Code.Common;

namespace LandaTix.Code.Models.Message
{
    /// <summary>
    /// One chat message as exchanged between the client and the server. The constructor fills in
    /// the identifiers and times, so a bare new MessageItem() is ready to send.
    /// </summary>
    public class MessageItem
    {
        /// <summary>
        /// 消息ID，这个是消息表的主键自增长不可重复，消息表的主键ID（服务器端同步时使用）
        /// </summary>
        public long seqid { get; set; }
        /// <summary>
        /// 消息标识 服务器端主键根据消息发送顺序排序
        /// </summary>
        public string msgid { get; set; }
        /// <summary>
        /// 客户端消息ID，这个是客户端发送消息要返回的参数
        /// </summary>
        public string clientmsgid { get; set; }
        /// <summary>
        /// 消息时间戳
        /// </summary>
        public long timestamp { get; set; }
        /// <summary>
        /// 消息类型
        /// </summary>
        public int msgtype { get; set; }
        /// <summary>
        /// 消息内容。文本内容
        /// </summary>
        public int contenttype { get; set; }
        /// <summary>
        /// 消息内容
        /// </summary>
        public string content { get; set; }
        /// <summary>
        /// 消息的种类。见消息种类MessageKind
        /// </summary>
        public int kind { get; set; }
        /// <summary>
        /// 是否是可打断的，0不能被打断，1可以被打断
        /// </summary>
        public int interrupt { get; set; }
        /// <summary>
        /// 是否是通知消息。
        /// </summary>
        public int isnote { get; set; }
        /// <summary>
        /// 消息创建时间
        /// </summary>
        public DateTime createtime { get; set; }
        /// <summary>
        /// 消息属于的会话标识
        /// </summary>
        public string sessionid { get; set; }
        /// <summary>
        /// 客户编码
        /// </summary>
        public string visitorid { get; set; }
        /// <summary>
        /// 消息发送者
        /// </summary>
        public string sender { get; set; }
        /// <summary>
        /// 消息接收者
        /// </summary>
        public string receiver { get; set; }
        /// <summary>
        /// 消息发送者昵称
        /// </summary>
        public string nickname { get; set; }
        /// <summary>
        /// 消息发送者头像
        /// </summary>
        public string avatar { get; set; }
        /// <summary>
        /// 消息状态。Pending=0,Sended=1,Reading1,Arrival=2,Skiped=3,Read=4,Quited=5,Recalled=6,
        /// </summary>
        public int state { get; set; }
        /// <summary>
        /// 消息已读标记。1是已读
        /// </summary>
        public int read { get; set; }
        /// <summary>
        /// 消息的翻译
        /// </summary>
        public string translate { get; set; }

        public MessageItem()
        {
            if (msgid == null)
            {
                // Each new message gets its own unique id.
                msgid = StringHelper.GetGuidLongString();
            }
            this.createtime = DateTime.Now;
            // Copies the generated id once. Setting msgid later, even through an object
            // initializer, does not change clientmsgid.
            this.clientmsgid=msgid;
            // Derived from the same createtime read just above, so createtime must be set first.
            // Changing createtime afterwards does not update timestamp.
            this.timestamp = CheckData.GetTimeStamp(createtime);
        }
    }
}
