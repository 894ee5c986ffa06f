/*
 * Reminder kinds; NewChat=0 is the default when unset.
 */
namespace LandaTix.Code.Enums
{
    public enum EnumRemindKind
    {
        NewChat=0, NewMsg=1, NewVisitor =2,NewWait=3
    }
}
