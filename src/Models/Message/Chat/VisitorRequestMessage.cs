
/*
 * Marks a visitor request as its own ChatMessage type, adding no fields.
 */
namespace LandaTix.Code.Models.Message.Chat
{
    public class VisitorRequestMessage : ChatMessage
    {


    }
}
