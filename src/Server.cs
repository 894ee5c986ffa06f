using System;
using System.Collections.Concurrent;

namespace LandaTix.Code
{
    /// <summary>
    /// 服务: one shared instance of each service class, made on first use.
    /// </summary>
    public static class Server
    {
        private static readonly ConcurrentDictionary<Type, object> services = new ConcurrentDictionary<Type, object>();

        public static T GetService<T>() where T : new()
        {
            return (T)services.GetOrAdd(typeof(T), t => new T());
        }
    }
}
