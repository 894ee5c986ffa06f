using System;
using System.Collections.Concurrent;

namespace LandaTix.Code
{
    /// <summary>
    /// 服务: one shared instance of each service class, made on first use.
    /// </summary>
    public static class Server
    {
        // 用户日志 / 是否管理员 的接口
        public const string get_user_log = "/api/user/get_user_log";
        public const string isAdmin = "/api/user/isAdmin";

        private static readonly ConcurrentDictionary<Type, object> services = new ConcurrentDictionary<Type, object>();

        public static T GetService<T>() where T : new()
        {
            return (T)services.GetOrAdd(typeof(T), t => new T());
        }
    }
}
