namespace LandaTix.Code.Converter
{
    /// <summary>
    /// 类型转换
    /// </summary>
    public static class Converter2
    {
        /// <summary>
        /// 转字符串: null gives empty.
        /// </summary>
        public static string ToString(object value)
        {
            return value == null ? string.Empty : value.ToString();
        }
    }
}
