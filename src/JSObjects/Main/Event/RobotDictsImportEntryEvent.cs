using CefSharp;
using System.Windows.Forms;

namespace LandaTix.Code.JSObjects.Main.Event
{
    /// <summary>
    /// 机器人导入词条: runs on the UI thread (it opens the file dialog); the chosen Excel file is
    /// uploaded to the robot API. Cancelling imports nothing and the page gets no reply.
    /// </summary>
    public class RobotDictsImportEntryEvent
    {
        public void execute(IJavascriptCallback callback)
        {
            OpenFileDialog ofd = new OpenFileDialog();
            ofd.Filter = "Excel(*.xls;*.xlsx)|*.xls;*.xlsx";
            if (ofd.ShowDialog() != DialogResult.OK) return;

            RobotApi.Upload("ImportDicts", ofd.FileName, callback);
        }
    }
}
