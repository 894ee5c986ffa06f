namespace LandaTix.Code.JSObjects.Settings
{
    public partial class JSSettings
    {
        /// <summary>
        /// 隐藏动态提醒: the unread moments count is cleared once their page is opened.
        /// </summary>
        private void HideMomentsNotice()
        {
            Config.UnreadMomentsInformCount = 0;
        }
    }
}
