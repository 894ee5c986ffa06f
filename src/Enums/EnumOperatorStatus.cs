/*
 * Operator presence states; offline=0 is the default when unset.
 */
namespace LandaTix.Code.Enums
{
    public enum EnumOperatorStatus
    {
        offline=0,
        online=1,
        leave=2,
        busy=3,
        hide=4,
    }
}
