/*
 * Visitor-tracking chat message recording the referring page and the title and URL of the page
 * being viewed.
 */
using LandaTix.Code.Models;
using LandaTix.Code.Models.Message;

namespace LandaTix.Code.Models.Message.Chat
{
    // 轨迹数据
    public class TrackMessage : ChatMessage
    {
        // 访客来源页面
        public string pagerefer { get; set; }
        // 访客访问页面的标题
        public string pagetitle { get; set; }
        // 访客访问页面的url
        public string pageurl { get; set; }

        public TrackMessage() : base()
        {
            
        }      
    }
}
