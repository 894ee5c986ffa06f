using System.Collections.Generic;

namespace LandaTix.Code
{
    /// <summary>
    /// 本地数据: the moments (动态) this run was told of and has not read; applyOpen hides the
    /// notice while any are left.
    /// </summary>
    public class LocalDataDAO
    {
        public static readonly LocalDataDAO Instance = new LocalDataDAO();
        private readonly List<string> momentUnreadList = new List<string>();

        public List<string> GetMomentUnreadList(bool unread)
        {
            lock (momentUnreadList)
            {
                return new List<string>(momentUnreadList);
            }
        }
    }
}
