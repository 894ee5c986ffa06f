namespace LandaTix.Code
{
    public partial class Config
    {
        //初始化配置接口
        public static string APIURL_InitConfig = "/Api/WxClient/GetInitConfig";
        //最近列表接口
        public static string APIURL_GetRecentList = "/Api/WxClient/GetRecentList";
        //系统设置接口 (原始数据)
        public static string APIURL_GetSystemSettingRaw = "/Api/WxClient/GetSystemSetting";
        //发送图文链接消息接口
        public static string PostMessage = "/message/send_image_txt_link";
    }
}
