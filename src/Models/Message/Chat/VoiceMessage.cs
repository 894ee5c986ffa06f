
/*
 * Holds a voice chat message's fields over ChatMessage, like VideoMessage without thumburl; all
 * are plain settable properties with no checks.
 */
namespace LandaTix.Code.Models.Message.Chat
{
    public class VoiceMessage : ChatMessage
    {

        public string nickname { get; set; }

        public string avatar { get; set; }

        public int interrupt { get; set; }

        public string url { get; set; }

        public int playlength { get; set; }

        public int length { get; set; }


    }
}
