namespace LandaTix.Code
{
    /// <summary>
    /// 设置窗口 (JSSettings.DingdongSetting.cs, JSSettings.SettingDistinctId.cs): the settings path and the operator's own settings.
    /// </summary>
    public partial class Config
    {
        public const string URL_Get_Setting = "/api/setting/get";

        // 当前坐席
        public static readonly MyInfo My = new MyInfo();

        /// <summary>
        /// 当前坐席的设置: the id of the login, the rest from the local settings.
        /// </summary>
        public class MyInfo
        {
            public string Id { get { return OperatorID.ToString(); } }
            public string Distinct { get { return GetLocalSettingValue("Distinct"); } }
            public string SavePath { get { return GetLocalSettingValue("SavePath"); } }
            public string AllowReceiveOffline { get { return GetLocalSettingValue("AllowReceiveOffline"); } }
        }
    }
}
