namespace LandaTix.Code
{
    /// <summary>
    /// 快捷回复分组的接口 (the settings window), and the reply cache reloaded after an import.
    /// </summary>
    public partial class Config
    {
        public static string Url_UpdateFastReplyGroup = "/FastReplyGroup/UpdateFastReplyGroup";   //修改快捷回复分组
        public static string Url_DelFastReplyGroup = "/FastReplyGroup/DelFastReplyGroup";         //删除快捷回复分组

        /// <summary>
        /// 重新加载快捷回复 (the main window's cache from the server)
        /// </summary>
        public static void LoadCallMemoryAll()
        {
            if (SynchCommonData.SynchFastreply())
                AppGlobal.FastReplyCompleted(true);
        }
    }
}
