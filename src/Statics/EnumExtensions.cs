using System;
using System.ComponentModel;
using System.Reflection;

namespace Mi.Extensions
{
    /// <summary>
    /// 枚举扩展
    /// </summary>
    public static class EnumExtensions
    {
        /// <summary>
        /// 枚举值的 Description, or its name when it has none.
        /// </summary>
        public static string ToDescriptionString(this Enum value)
        {
            FieldInfo field = value.GetType().GetField(value.ToString());
            DescriptionAttribute attr = field == null ? null : field.GetCustomAttribute<DescriptionAttribute>();
            return attr == null ? value.ToString() : attr.Description;
        }
    }
}
