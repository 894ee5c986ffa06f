using System.Windows.Forms;

namespace LandaTix.Code.JSObjects.Main
{
    public partial class JSMain
    {
        /// <summary>
        /// 会话文件下载 (JSMain.SessionFileOnlineExport.cs): the request and the file picked in the save dialog.
        /// </summary>
        private sealed partial class SessionFileDownloadState
        {
            public SessionFileRequest request;

            public SaveFileDialog sfd;
        }

        /// <summary>
        /// The page's parameters and the bridge that took them.
        /// </summary>
        private sealed class SessionFileRequest
        {
            public string param;

            public JSMain owner;
        }
    }
}
