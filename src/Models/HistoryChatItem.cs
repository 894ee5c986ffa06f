/*
 * Bundles one session with its messages and tracking records into a single history result.
 */
using System.Collections.Generic;

namespace LandaTix.Code.Models
{
    public class HistoryChatItem
    {
        public ChatSessionItem session { get; set; } //对话信息
        public List<ChatMessageItem> messages { get; set; } //消息
        public List<TrackMessageItem> tracks { get; set; } //跟踪消息
        public HistoryChatItem()
        {
            // Both lists start empty rather than null, while session is left null.
            messages = new List<ChatMessageItem>();
            tracks = new List<TrackMessageItem>();
        }
    }
}
