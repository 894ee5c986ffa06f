/*
 * Lets callers fetch resource strings by name, with Str holding those names as constants instead
 * of literals.
 */
namespace LandaTix.Res
{
    internal partial class Resources
    {
        /// <summary>
        /// 按名称取资源字符串 (the names are Str's)
        /// </summary>
        internal static string GetString(string name)
        {
            // Looks the name up in the class's ResourceManager; a name not in the resources gives
            // null.
            return ResourceManager.GetString(name);
        }
    }

    /// <summary>
    /// Resources 中的名称
    /// </summary>
    internal static class Str
    {
        /// <summary>
        /// Each value is spelled exactly as its constant's name, so a change to one must be matched
        /// wherever that value is used as a key.
        /// </summary>
        public const string GetMySettingList = "GetMySettingList";
        public const string GetMySettingListCallback = "GetMySettingListCallback";
        public const string _CallbackEnd = "_CallbackEnd";
        public const string _Code = "_Code";
        public const string _Data = "_Data";
        // 回复中的键名 (JSSettings.ClientInfo.cs)
        public const string code = "code";
        public const string data = "data";
        public const string window_ = "window_";
        public const string ResetPassword = "ResetPassword";
        public const string UpdateUserConfig = "UpdateUserConfig";
        public const string UpdateUserConfigFail = "UpdateUserConfigFail";
        public const string OperationFailed = "OperationFailed";
        public const string JSSettings_BeginGetMySettingList_EXCEPTION = "JSSettings_BeginGetMySettingList_EXCEPTION";
        public const string JSSettings_BeginResetPassword_EXCEPTION = "JSSettings_BeginResetPassword_EXCEPTION";
        public const string JSSettings_BeginUpdateUserConfig_EXCEPTION = "JSSettings_BeginUpdateUserConfig_EXCEPTION";
        public const string raise_ajax_exception = "raise_ajax_exception";
    }
}
