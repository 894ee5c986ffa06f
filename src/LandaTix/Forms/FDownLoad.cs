namespace LandaTix.Forms
{
    /// <summary>
    /// 下载窗口 (JSMain.GroupFriendViewer.cs DownLoadRadarsatImage): shown as a dialog.
    /// </summary>
    public class FDownLoad : Mi.UI.UIForm
    {
    }
}
