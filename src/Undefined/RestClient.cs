/*
 * Posts a command with a JSON body to the server on a thread-pool task, then hands the reply text
 * to one callback or the failure to another. It also saves a voice file from the server to a place
 * the user picks. ClientSocket only supplies the base address under Config.ServerURL, and
 * MainForm.GetClientSocket returns a new one on each call.
 */
using System;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using System.Windows.Forms;
using LandaTix.Code.Common;
using LandaTix.Forms;
using Newtonsoft.Json.Linq;

namespace LandaTix.Code.Undefined
{
    /// <summary>
    /// 客户端到服务器的命令: a command and its body go to the server (/api/WxKeFu/&lt;command&gt;);
    /// the reply's text goes to onOk, a refused request to onError.
    /// </summary>
    public class ClientSocket
    {
        public string BaseURL { get { return Config.ServerURL + "/api/WxKeFu/"; } }
    }

    public static class MainForm
    {
        public static ClientSocket GetClientSocket()
        {
            return new ClientSocket();
        }
    }

    public static class RestClient
    {
        public static void SendRequestWithJValue(ClientSocket socket, JValue command, JObject body, int timeoutSeconds, Action<object> onOk, Action<Exception> onError)
        {
            Task.Run(() =>
            {
                try
                {
                    HttpResult result = HttpModule.HttpPost_WithAuth(socket.BaseURL + (string)command, body);
                    // A missing reply or any status but 200 becomes a WebException so it reaches
                    // onError; a 404 with body "x" gives the message "404 x".
                    if (result == null || result.StatusCode != HttpStatusCode.OK)
                        throw new WebException(result == null ? "no reply" : ((int)result.StatusCode).ToString() + " " + result.Html);
                    // Runs on the thread-pool thread; an exception thrown inside onOk is caught
                    // below and also goes to onError.
                    onOk(result.Html);
                }
                catch (Exception ex)
                {
                    onError(ex);
                }
            });
        }

        /// <summary>
        /// 下载企业微信语音: saves the voice at url in the file the user picks; false when nothing
        /// was saved.
        /// </summary>
        public static bool WeworkDownloadVoice(string url)
        {
            if (string.IsNullOrEmpty(url))
                return false;
            string file = null;
            FSettings form = FSettings.Instance;
            Action pick = () =>
            {
                // A url starting with "/" is taken relative to Config.ServerURL; the suggested
                // name is the path's last segment, e.g. "/v/a.amr" gives "a.amr".
                using (SaveFileDialog dialog = new SaveFileDialog { Filter = "AMR(*.amr)|*.amr|所有文件(*.*)|*.*", FileName = Path.GetFileName(new Uri(url.StartsWith("/") ? Config.ServerURL + url : url).AbsolutePath) })
                    if (dialog.ShowDialog(form) == DialogResult.OK)
                        file = dialog.FileName;
            };
            if (form != null && form.InvokeRequired) form.Invoke(pick); else pick();
            // Cancelling the dialog leaves file null, so nothing is downloaded; a failed download
            // throws instead of returning false.
            if (file == null)
                return false;
            using (WebClient client = new WebClient())
                client.DownloadFile(url.StartsWith("/") ? Config.ServerURL + url : url, file);
            return true;
        }
    }
}
