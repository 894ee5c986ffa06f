/*
 * Chat message that withdraws an earlier message, carrying the nickname plus undoid and
 * undoclientid to identify it.
 */
using LandaTix.Code.Models;
using LandaTix.Code.Models.Message;

namespace LandaTix.Code.Models.Message.Chat
{
    // 撤销聊天信息消息
    public class UndoMessage : ChatMessage
    {
        // 昵称
        public string nickname { get; set; }
        // 撤销的消息id,为与插入的服务器上消息id对应
        public string undoid { get; set; }
        // 撤销的消息id,为与插入的服务器上消息id对应
        public string undoclientid { get; set; }

        /// <summary>
        /// New instances have both ids null.
        /// </summary>
        public UndoMessage() : base()
        {
            
        }      
    }
}
