using LandaTix.Code.Common;
using LandaTix.Code.DbTools.Module;

namespace LandaTix.Code.ModuleControllers
{
    /// <summary>
    /// 设置页面的系统参数: requests the settings window makes outside its bridge.
    /// </summary>
    public class JSSettingsController
    {
        /// <summary>
        /// 获取单个系统参数: the server's reply text ({"code","message","body"}), empty when the request fails.
        /// </summary>
        public string GetSystemSettingComm(Model_SystemSetting ms)
        {
            HttpResult result = HttpModule.HttpPost_WithAuth(Config.ServerURL + "/cmdSysSettings/getSystemSetting", ms);
            return result.Html ?? string.Empty;
        }
    }
}
