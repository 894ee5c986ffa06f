/*
 * Third-party authorization sources; wxkefu here is 9, unlike EnumFunction.
 */
namespace LandaTix.Code.Enums
{
    public enum EnumThirdAuth
    {
        mp = 1,
        wxopen = 2,
        wework = 3,
        douyin = 4,
        weibo = 5,
        applet = 6,
        app = 7,
        bdbcp = 8,
        wxkefu=9,
    }
}
