using System;
using System.ComponentModel;

namespace LandaTix.Code.Common
{
    /// <summary>
    /// 枚举与数值的文字 (JSMain.InfoCallApi.cs, JSMain.InitConfig.cs).
    /// </summary>
    public static class EnumExtensions
    {
        /// <summary>
        /// The member's Description attribute, else its name.
        /// </summary>
        public static string GetEnumDescription(this Enum value)
        {
            var field = value.GetType().GetField(value.ToString());
            var attr = field == null ? null : (DescriptionAttribute)Attribute.GetCustomAttribute(field, typeof(DescriptionAttribute));
            return attr != null ? attr.Description : value.ToString();
        }

        /// <summary>
        /// A byte count as text: 512000 gives "500KB", 5242880 "5MB".
        /// </summary>
        public static string ToSizeString(this long size)
        {
            if (size >= 1048576)
                return (size / 1048576.0).ToString("0.##") + "MB";
            if (size >= 1024)
                return (size / 1024.0).ToString("0.##") + "KB";
            return size + "B";
        }
    }
}
