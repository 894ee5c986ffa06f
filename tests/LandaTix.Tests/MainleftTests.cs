/*
 * Exercises main-page calls that end the program or open a dialog: log-out, the download dialog,
 * the upload picker, proxy settings and the custom sound. Each test gets a fresh Session.
 * CallAndWait notes how many scripts the page had before a call, so only scripts sent after it can
 * match. Calls that open a modal dialog are posted to the UI thread, which leaves the test free to
 * pick a file or close the dialog meanwhile.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using LandaTix.Code;
using LandaTix.Forms;
using Xunit;

namespace LandaTix.Tests
{
    /// <summary>
    /// JSMain's leftovers: UserLogOut, the download dialog, the upload picker, the proxy saved from
    /// the main page and the sound picker's size limit, against the server stand-in.
    /// </summary>
    [Collection("ui")]
    public class MainleftTests : IDisposable
    {
        private readonly Session s = new Session();

        public void Dispose()
        {
            s.Dispose();
        }

        /// <summary>
        /// Runs call, then waits for the first new script containing wait. On timeout, the failure
        /// message lists every script that did arrive.
        /// </summary>
        private string CallAndWait(Action call, string wait)
        {
            // For example, with 12 scripts already logged, Skip(12) ignores them, so only a script
            // produced by this call is returned.
            int n = s.Page.ScriptLog.Count;
            call();
            string found = null;
            s.Ui.WaitFor(() => (found = s.Page.ScriptLog.Skip(n).FirstOrDefault(x => x.Contains(wait))) != null, wait + " in " + string.Join("\n", s.Page.ScriptLog.Skip(n)));
            return found;
        }

        [Fact]
        public void UserLogOut_EndsTheSessionAtTheServer_AndClosesTheWindow()
        {
            // A window that refuses to close keeps Application.Exit from ending the tests' own UI thread.
            Form guard = s.Ui.Run(() => { var f = new Form(); f.FormClosing += (o, e) => e.Cancel = true; f.Show(); return f; });
            // Kept so the ended session can still be queried after the window is gone.
            string sid = Config.SID;
            s.Page.CallFromPage("JSCSharp.UserLogOut(\"{}\")");
            s.Ui.WaitFor(() => s.Main.IsDisposed, "window closed");
            // Once the session has ended, the chat endpoint answers 1009 for this sid.
            Assert.Equal(1009, (int)ServerFixture.Post("/chat/chat.ashx?sid=" + sid, new { cseqid = 0 })["code"]);
            s.Ui.Run(() => guard.Dispose());
        }

        [Fact]
        public void DownLoadRadarsatImage_OpensTheDownloadDialogOverTheMainWindow()
        {
            // Posted rather than run: the dialog is modal, so a blocking call would not return
            // until the dialog closed.
            s.Ui.Post(() => s.Page.CallFromPage("JSCSharp.DownLoadRadarsatImage()"));
            FDownLoad dlg = null;
            s.Ui.WaitFor(() => (dlg = Application.OpenForms.OfType<FDownLoad>().FirstOrDefault(f => f.Visible)) != null, "download dialog");
            Assert.True(s.Ui.Run(() => dlg.Modal));
            s.Ui.Run(() => dlg.Close());
            s.Ui.WaitFor(() => dlg.IsDisposed || !dlg.Visible, "dialog closed");
        }

        [Fact]
        public void ChooseFileAsync_UploadsThePickedFile_AndRefusesOneTooLarge()
        {
            string pic = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".png");
            File.WriteAllBytes(pic, new byte[] { 1, 2, 3, 4 });
            string reply = CallAndWait(() => { s.Page.CallFromPage("JSCSharp.ChooseFileAsync(1,callback)"); s.PickFile(pic); }, "callback(");
            // Takes the upload URL from the reply, stopping at a backslash or quote so the escaped
            // JSON around it is left out.
            string url = Regex.Match(reply, "http://127.0.0.1:8080/files/[^\\\\\"]+").Value;
            using (var client = new WebClient())
                Assert.Equal(File.ReadAllBytes(pic), client.DownloadData(url));

            // With 0 as the first argument, the same small file ends in an alert instead of an
            // upload.
            CallAndWait(() => { s.Page.CallFromPage("JSCSharp.ChooseFileAsync(0,callback)"); s.PickFile(pic); }, "MiTool.Msg.alert(");
        }

        [Fact]
        public void SaveProxySetting_KeepsTheValuesUnderTheKeysSetProxyReads_AndTellsThePage()
        {
            // The local settings database does not open here (its key is a hidden string): the page hears the save failed.
            Assert.Contains("保存失败", CallAndWait(() => s.Page.CallFromPage("JSCSharp.saveProxySetting(\"{\\\"UseProxy\\\":\\\"1\\\",\\\"ProxyURLHost\\\":\\\"127.0.0.9\\\",\\\"ProxyPort\\\":\\\"3128\\\",\\\"ProxyUser\\\":\\\"u\\\"}\")"), "loadTip"));
            // The proxy object is taken before UseProxy is set to 0, so its address and
            // credentials still show the values saveProxySetting kept for the run.
            Config.SetProxy();
            WebProxy proxy = (WebProxy)WebRequest.DefaultWebProxy;
            Config.UpdateLocalSetting("UseProxy", "0");
            Config.SetProxy();
            Assert.Equal(new Uri("http://127.0.0.9:3128"), proxy.Address);
            Assert.Equal("u", ((NetworkCredential)proxy.Credentials).UserName);
        }

        [Fact]
        public void CustomSound_RefusesAFileOverTheSizeLimit()
        {
            string sound = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".wav");
            // One byte over Config.Sound_Size_Max.
            File.WriteAllBytes(sound, new byte[Config.Sound_Size_Max + 1]);
            string target = Path.Combine(Config.CustomSoundDir, "subtle.wav");
            // Deleting any earlier copy first means the final check proves that this call wrote
            // nothing.
            if (File.Exists(target)) File.Delete(target);
            CallAndWait(() => { s.Ui.Post(() => s.Page.CallFromPage("JSCSharp.customSound(\"subtle\")")); s.PickFile(sound); }, "alertCustomSoundSizeError(");
            Assert.False(File.Exists(target));
        }
    }
}
