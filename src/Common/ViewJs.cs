using Newtonsoft.Json;

namespace LandaTix.Code.Common
{
    /// <summary>
    /// 页面提示脚本 (JSMain.EnterpriseMemberFriend.cs): the page's message box with its message number and text.
    /// </summary>
    public static class ViewJs
    {
        public static string ShowMsg(int code, string msg)
        {
            return "ShowMsg(" + code + "," + JsonConvert.SerializeObject(msg) + ")";
        }
    }
}
