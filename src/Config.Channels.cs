namespace LandaTix.Code
{
    public partial class Config
    {
        /// <summary>
        /// 主窗口 (the mini-program commands of JSSettings.WeappFansMass.cs go through its command service)
        /// </summary>
        public static readonly LandaTix.Code.JSObjects.Common.MainFrame MainFrame = new LandaTix.Code.JSObjects.Common.MainFrame();
    }
}
