using System.Collections.Generic;
using LandaTix.Code.Models;

namespace LandaTix.Code.Database
{
    /// <summary>
    /// 快捷回复数据: the operator's quick replies as the common-data sync stored them (there is
    /// no local quick-reply table; FastReplyCacheManager holds them).
    /// </summary>
    public static class FastReplyDBHelper
    {
        public static List<FastreplyItem> GetFastReplyList(int userid)
        {
            return FastReplyCacheManager.GetFastreplyList(a => a.ownerid == userid);
        }
    }
}
