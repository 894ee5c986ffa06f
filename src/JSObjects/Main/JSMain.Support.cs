using System.Collections.Generic;
using LandaTix.Code.Common;
using LandaTix.Code.Models;
using Newtonsoft.Json.Linq;

namespace LandaTix.Code.JSObjects.Main
{
    public partial class JSMain
    {
        /// <summary>
        /// 快捷回复数据: the replies and their groups, as the page's fast-reply list reads them.
        /// </summary>
        private JObject ParseFastreplyData(List<FastreplyItem> list)
        {
            JObject data = new JObject();
            data["data"] = list.ToJson();
            data["group"] = FastReplyCacheManager.GetFastreplyGroupList().ToJson();
            return data;
        }
    }
}
