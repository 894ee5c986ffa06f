/*
 * Helpers for the main page. ExecuteJs pushes an event into the page by calling miconn.callfun,
 * with the function name in single quotes and the data as one-line JSON. SelectVideoFile asks for
 * an MP4 file and passes the chosen path, session and isnote to UploadVideo.
 */
using System.Windows.Forms;
using LandaTix.Code.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LandaTix.Code.JSObjects.Main
{
    public partial class JSMain
    {
        /// <summary>
        /// 页面回调: miconn.callfun(function, data)
        /// </summary>
        private void ExecuteJs(string function, JObject data)
        {
            parentForm.ExecuteJavascript("miconn.callfun('" + function + "'," + data.ToString(Formatting.None) + ");");
        }

        /// <summary>
        /// 选择视频文件并发送
        /// </summary>
        private void SelectVideoFile(SessionItem session, int isnote)
        {
            OpenFileDialog ofd = new OpenFileDialog();
            ofd.Filter = "MP4|*.mp4";
            if (ofd.ShowDialog() == DialogResult.OK)
            {
                UploadVideo(ofd.FileName, session, isnote);
            }
        }
    }
}
