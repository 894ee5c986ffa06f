namespace LandaTix.Code.JSObjects.Settings
{
    public partial class JSSettings
    {
        // 服务器版本的提示: BottomProm + data + BottomSuccess, 失败时 BottomError + 提示
        private const string BottomProm = "ShowServerVersion(";
        private const string BottomSuccess = ");";
        private const string BottomError = "ShowTipMsg('";
    }
}
