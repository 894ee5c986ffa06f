/*
 * Visitor states; leave=0 is the default when unset.
 */
namespace LandaTix.Code.Enums
{
    public enum EnumVisitorStatus
    {
        leave=0,
        visit=1,
        wait=2,
        chat=3
    }
}
