/*
 * Chat message for a refused invitation, holding the nickname, a refusal count and an int display
 * flag.
 */
using LandaTix.Code.Models;
using LandaTix.Code.Models.Message;

namespace LandaTix.Code.Models.Message.Chat
{
    // 拒绝邀请消息
    public class RefuseInviteMessage : ChatMessage
    {
        // 昵称
        public string nickname { get; set; }
        // 拒绝次数
        public int refusetimes { get; set; }
        // 0:显示，1:不显示
        public int invited { get; set; }

        /// <summary>
        /// New instances have nickname null and both ints 0, which the invited comment reads as
        /// shown.
        /// </summary>
        public RefuseInviteMessage() : base()
        {

        }    
    }
}
