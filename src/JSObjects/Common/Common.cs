using System;

namespace LandaTix.Code.JSObjects.Common
{
    /// <summary>
    /// 页面对象的公共方法 (JSMain.EnterpriseMemberFriend.cs).
    /// </summary>
    public static class Common
    {
        /// <summary>
        /// 时间戳: milliseconds since 1970-01-01 UTC.
        /// </summary>
        public static long GetTimestamp()
        {
            return (long)(DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds;
        }
    }
}
