using System.Windows.Forms;

namespace LandaTix.Code.JSObjects.Main
{
    public partial class JSMain
    {
        /// <summary>
        /// 会话文件下载 (JSMain+4fc9e2e0.cs): the request and the file picked in the save dialog.
        /// </summary>
        private sealed partial class SessionFileDownloadState
        {
            public SessionFileRequest gew;

            public SaveFileDialog sfd;
        }

        /// <summary>
        /// The page's parameters and the bridge that took them.
        /// </summary>
        private sealed class SessionFileRequest
        {
            public string param;

            public JSMain geu;
        }
    }
}
