namespace LandaTix.Code
{
    public partial class Consts
    {
        /// <summary>
        /// 隐藏的字符串: parameter names looked up by prefix and number are not decoded; each reads as empty.
        /// </summary>
        public static string GetParamName(Prefix prefix, int id)
        {
            return string.Empty;
        }
    }

    /// <summary>
    /// 参数名的前缀 (Consts.GetParamName)
    /// </summary>
    public enum Prefix
    {
        Prefix_服务端通用
    }
}
