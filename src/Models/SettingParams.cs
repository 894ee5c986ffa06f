namespace LandaTix.Code.Models
{
    /// <summary>
    /// 系统参数请求项: one setting asked for by name (/cmdSysSettings/getSystemSettings*).
    /// </summary>
    public class SystemSettingParam<T>
    {
        public T name { get; set; }

        public SystemSettingParam(T name)
        {
            this.name = name;
        }
    }

    /// <summary>
    /// 系统参数请求项: one setting asked for by name (JSSettings.SettingsByOp.cs).
    /// </summary>
    public class SettingParam<T>
    {
        public T name { get; set; }

        public SettingParam(T name)
        {
            this.name = name;
        }
    }

    /// <summary>
    /// 系统参数请求项: a key with its value (JSSettings.SettingsByOp.cs: the operator the settings are asked for).
    /// </summary>
    public class KeyValueParam<TKey, TValue>
    {
        public TKey key { get; set; }
        public TValue value { get; set; }

        public KeyValueParam(TKey key, TValue value)
        {
            this.key = key;
            this.value = value;
        }
    }
}
