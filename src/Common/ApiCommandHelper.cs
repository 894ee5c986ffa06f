/*
 * Server paths for reading system parameters, with or without cpts, and for saving them.
 */
namespace LandaTix.Code.Common
{
    /// <summary>
    /// 接口地址: the server paths, after Config.ServerURL.
    /// </summary>
    public static class ApiCommandHelper
    {
        /// <summary>
        /// Within ApiCommandHelper, the name System refers to this class, so the System namespace
        /// needs global:: there.
        /// </summary>
        public static class System
        {
            public const string GetSystemSettings = "/api/get_system_parameters";
            public const string GetSystemSettingsWithCpts = "/api/get_system_parameters_with_cpts";
            public const string SaveSystemSettings = "/api/save_system_parameters";
        }
    }
}
