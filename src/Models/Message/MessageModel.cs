/*
 * Holds one message record and converts it into a MessageItem for the read value the caller
 * passes. Every public property here whose name also exists on MessageItem is copied by
 * reflection. For kind 0, session, visitor, sender, receiver, nickname and avatar are then read
 * from the JSON text in content. createtime and read are set last.
 */
using System;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using LandaTix.Code.Common;

namespace LandaTix.Code.Models.Message
{
    public class MessageModel
    {
        public long seqid { get; set; }
        public string msgid { get; set; }
        public string clientmsgid { get; set; }
        public long timestamp { get; set; }
        public int msgtype { get; set; }
        public int contenttype { get; set; }
        public string content { get; set; }
        public int kind { get; set; }
        public int flag { get; set; }

        public MessageItem BuildMessageItem(int read = 0)
        {
            MessageItem messageItem = new MessageItem();
            Type type = messageItem.GetType();
            PropertyInfo propetyInfo;
            // Matching is by property name only, and names missing on MessageItem are skipped, so
            // a new property here is copied only if MessageItem has one with the same name.
            foreach (PropertyInfo p in this.GetType().GetProperties())
            {
                propetyInfo = type.GetProperty(p.Name);
                if (propetyInfo != null)
                {
                    propetyInfo.SetValue(messageItem, p.GetValue(this, null), null);
                }
            }
            // This runs after the copy, so these JSON fields overwrite any same-named values
            // copied above; other kinds or empty content keep the copied values.
            if (kind == 0 && !string.IsNullOrEmpty(content))
            {
                JObject json = JsonConvert.DeserializeObject<JObject>(content);
                if (json != null)
                {
                    messageItem.sessionid = CheckData.Check_String(json["sessionId"]);//会话ID
                    messageItem.visitorid = CheckData.Check_String(json["visitorId"]);//访客ID
                    messageItem.sender = CheckData.Check_String(json["from"]);//发送者
                    messageItem.receiver = CheckData.Check_String(json["to"]);//接收者
                    messageItem.nickname = CheckData.Check_String(json["nickname"]);//昵称
                    messageItem.avatar = CheckData.Check_String(json["avatar"]);//头像
                }
            }
            // These are set last, so createtime and read always come from timestamp and the read
            // argument, which defaults to 0.
            messageItem.createtime = CheckData.ConvertToTime(timestamp);
            messageItem.read = read;
            return messageItem;
        }
    }
}
