namespace LandaTix.Code.DbTools.Module
{
    /// <summary>
    /// 系统参数: one system setting as the /cmdSysSettings endpoints take it (code, name, section).
    /// </summary>
    public class Model_SystemSetting
    {
        public string code { get; set; }
        public string name { get; set; }
        public string section { get; set; }
    }
}
