
/*
 * Holds the fields of an app-card chat message as settable properties on top of ChatMessage; it
 * has no logic, so each value is whatever its creator assigns.
 */
namespace LandaTix.Code.Models.Message.Chat
{
    public class AppCardMessage : ChatMessage
    {
        public string appid { get; set; }
        
        public string title { get; set; }

        public string pagepath { get; set; }

        public string thumb_media_id { get; set; }

        public string filename { get; set; }
        
        public string imgurl { get; set; }

        public string url { get; set; }

        public string sendername { get; set; }

        public string nickname { get; set; }

        public int interrupt { get; set; }



    }
}
