/*
 * Chat message for a conversation moved out, with the actor's nickname, a remark, and the target's
 * name, account, group and operator ids plus its chat URL.
 */
using LandaTix.Code.Models;
using LandaTix.Code.Models.Message;

namespace LandaTix.Code.Models.Message.Chat
{
    // 转出信息
    public class TransferOutMessage : ChatMessage
    {
        // 昵称
        public string nickname { get; set; }
        // 被转出会话
        public string targetname { get; set; }
        // 被转出会话帐号
        public int targetaccountid { get; set; }
        // 被转出会话群组
        public int targetgroupid { get; set; }
        // 被转出会话操作员
        public int targetoperatorid { get; set; }
        // 备注
        public string remark { get; set; }
        // 被转接会话的聊天会话路径
        public string targetchaturl { get; set; }

        /// <summary>
        /// The three target id ints start at 0 until they are assigned.
        /// </summary>
        public TransferOutMessage() : base()
        {
            
        }        
    }
}
