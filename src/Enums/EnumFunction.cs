/*
 * Platform and feature codes. Values 1 to 8 match EnumThirdAuth name for name, but wxkefu is 10
 * here and 9 there.
 */
namespace LandaTix.Code.Enums
{
    public enum EnumFunction
    {
        mp = 1,
        wxopen = 2,
        wework = 3,
        douyin = 4,
        weibo = 5,
        applet = 6,
        app = 7,
        bdbcp = 8,
        datapages = 9,
        wxkefu =10,
        robot =11,
        qwzhushou=12,
    }
}
