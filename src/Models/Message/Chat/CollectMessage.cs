/*
 * Chat message for a collected (saved) message: a ChatMessage subtype with one string content
 * property.
 */
using LandaTix.Code.Models;
using LandaTix.Code.Models.Message;

namespace LandaTix.Code.Models.Message.Chat
{
    // 消息收藏
    public class CollectMessage : ChatMessage
    {
        // 内容
        public string content { get; set; }

        public CollectMessage():base()
        {
            
        }
    }
}
