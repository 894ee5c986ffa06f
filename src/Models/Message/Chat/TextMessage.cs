/*
 * Text chat message with the sender's nickname and avatar, the content, and int flags for
 * interrupting, shielding and saving to history.
 */
using LandaTix.Code.Models;
using LandaTix.Code.Models.Message;

namespace LandaTix.Code.Models.Message.Chat
{
    // 文本聊天消息
    public class TextMessage : ChatMessage
    {
        // 昵称
        public string nickname { get; set; }
        // 头像
        public string avatar { get; set; }
        // 打断说话开关,0:关闭,1:开启
        public int interrupt { get; set; }
        // 消息内容
        public string content { get; set; }
        // 是否屏蔽,0:不屏蔽,1:屏蔽
        public int shielded { get; set; }
        // 是否存入聊天记录，0:保存记录,1:不保存聊天记录
        public int isnote { get; set; }

        /// <summary>
        /// New instances have every flag at 0: not shielded, and saved to chat history by isnote.
        /// </summary>
        public TextMessage() : base()
        {
            
        }      
    }
}
