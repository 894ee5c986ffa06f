/*
 * Language codes; none=0 is the default when no language is set.
 */
namespace LandaTix.Code.Enums
{
    public enum EnumLng
    {
        none=0,
        cn=1,
        big5=2,
        en=3,
        ja=4
    }
}
