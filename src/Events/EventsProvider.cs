using LandaTix.Code.JSObjects.Settings.DataModels;
using Newtonsoft.Json.Linq;

namespace LandaTix.Code.Events
{
    /// <summary>
    /// 事件参数的键
    /// </summary>
    public static class AppEvents
    {
        public const string EventParam_Code = "code";
        public const string EventParam_Data = "data";
    }

    /// <summary>
    /// 应用内的事件
    /// </summary>
    public static class EventsProvider
    {
        /// <summary>
        /// 系统声音设置变化: the setting named by Method takes Param in the local settings the main
        /// window reads (Remind_NewMsg, Remind_NewChat, …).
        /// </summary>
        public static void SystemAudioSettingChange(SaveSystemAudioSettingData data)
        {
            if (data == null || string.IsNullOrEmpty(data.Method))
                return;
            string value = data.Param == null ? string.Empty : data.Param.Type == JTokenType.String ? (string)data.Param : data.Param.ToString(Newtonsoft.Json.Formatting.None);
            Config.UpdateLocalSetting(data.Method, value, Config.OperatorID);
        }
    }
}

namespace LandaTix.Code.JSObjects.Settings.DataModels
{
    /// <summary>
    /// 系统声音设置: 设置名与值
    /// </summary>
    public class SaveSystemAudioSettingData
    {
        public string Method { get; set; }
        public JToken Param { get; set; }
    }
}
