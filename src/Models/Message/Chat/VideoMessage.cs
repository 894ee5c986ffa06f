
/*
 * Holds a video chat message's fields over ChatMessage; playlength and length are separate
 * settable ints, with nothing keeping them consistent.
 */
namespace LandaTix.Code.Models.Message.Chat
{
    public class VideoMessage : ChatMessage
    {
        public string nickname { get; set; }

        public string avatar { get; set; }

        public int interrupt { get; set; }

        public string url { get; set; }

        public string thumburl { get; set; }

        public int playlength { get; set; }

        public int length { get; set; }

    }
}
