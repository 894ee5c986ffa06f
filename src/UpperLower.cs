using System;

namespace LandaTix.Code
{
    /// <summary>
    /// 大小写: text comparisons that ignore upper and lower case.
    /// </summary>
    public static class UpperLower
    {
        /// <summary>
        /// Whether the text contains the key, ignoring case; a null text or key gives false.
        /// </summary>
        public static bool IsExistIgnoreCase(string text, string key)
        {
            if (text == null || key == null) return false;
            return text.IndexOf(key, StringComparison.OrdinalIgnoreCase) >= 0;
        }
    }
}
