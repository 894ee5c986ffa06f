/*
 * An empty abstract base that the notice message types derive from; it declares no members.
 */
namespace LandaTix.Code.Models.Message.Notice
{
    public abstract class NoticeMessage
    {
    }
}
