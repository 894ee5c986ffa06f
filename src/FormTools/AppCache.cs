using System.Collections.Generic;
using LandaTix.Code.Models;
using Newtonsoft.Json;

namespace LandaTix.Code.FormTools
{
    /// <summary>
    /// 设置页面的快捷回复: the operator's groups and replies as the main window's cache holds them.
    /// </summary>
    public static class AppCache
    {
        public static List<FastreplyGroupItem> MyFastReplyGroup { get { return FastReplyCacheManager.GetFastreplyGroupList(); } }

        public static List<FastreplyItem> MyFastReply { get { return FastReplyCacheManager.GetFastreplyList(); } }
    }

    public enum EnumJS
    {
        add = 0,
        edit = 1,
        delete = 2
    }

    public enum EnumCallee
    {
        CacheMyFastReply
    }

    /// <summary>
    /// 页面脚本: the cached quick replies handed to the page.
    /// </summary>
    public static class jsSetting
    {
        public static string GetJson(EnumCallee callee)
        {
            return "CacheMyFastReply(" + JsonConvert.SerializeObject(new { groups = AppCache.MyFastReplyGroup, replies = AppCache.MyFastReply }) + ");";
        }
    }

    public static class WebApiR9
    {
        /// <summary>
        /// 请求参数: the fields added, posted as one object.
        /// </summary>
        public class PostWebRequest
        {
            private readonly Dictionary<string, object> values = new Dictionary<string, object>();

            public void Add(string name, object value) { values[name] = value; }

            public object GetPostObject() { return values; }
        }
    }

    public static class PageHelper
    {
        /// <summary>去掉 data URL 的头 ("data:image/png;base64,")</summary>
        public static string RemoveHeader(string data)
        {
            int i = data == null ? -1 : data.IndexOf("base64,");
            return i < 0 ? data : data.Substring(i + "base64,".Length);
        }
    }
}
