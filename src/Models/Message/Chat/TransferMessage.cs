/*
 * Chat transfer notice holding the actor's nickname, a remark and the nickname of the person it is
 * transferred to.
 */
using LandaTix.Code.Models;
using LandaTix.Code.Models.Message;

namespace LandaTix.Code.Models.Message.Chat
{
    // 转移聊天消息
    public class TransferMessage : ChatMessage
    {
        // 昵称
        public string nickname { get; set; }
        // 备注
        public string remark { get; set; }
        // 操作备注
        public object operatorinfo { get; set; }
        // 被转接者的昵称
        public string targetname { get; set; }

        /// <summary>
        /// operatorinfo is typed object, so a value of any shape can be assigned to it.
        /// </summary>
        public TransferMessage() : base()
        {

        }      
    }
}
