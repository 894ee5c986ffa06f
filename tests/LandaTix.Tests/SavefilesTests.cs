/*
 * Drives the settings window's page through JSInterface calls that save remote images, data URLs,
 * downloads and text into a temporary folder, and that pick files or folders for uploads and local
 * copies. Each call is made from the page. Its outcome is read from the scripts the page logs
 * afterwards, found by noting the log length before the call and searching only the newer entries.
 * Calls that open a file or folder dialog are posted to the UI thread, so the test can reach into
 * Mono's dialog through reflection, fill in a path and press its button. The constructor builds
 * the folder and a 40 by 30 PNG before opening the settings window, and Dispose closes that window
 * before ending the session and deleting the folder.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using CefSharp.WinForms;
using LandaTix.Code;
using LandaTix.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace LandaTix.Tests
{
    /// <summary>
    /// The settings page saving remote files, images and text to disk and its
    /// upload pickers, called on JSInterface in the window JSCSharp.MainLoad("FSettings") opens.
    /// </summary>
    [Collection("ui")]
    public class SavefilesTests : IDisposable
    {
        private readonly Session s = new Session();
        private readonly ChromiumWebBrowser page;
        /// <summary>
        /// Each test instance gets its own folder, named with a GUID in N form (32 hex digits, no
        /// dashes), so runs never share files; Dispose deletes it with everything in it.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), "landatix-save-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Bytes of a blank 40 by 30 PNG. They serve as upload content, as the expected contents of
        /// saved files, and as the source of the width check after a save.
        /// </summary>
        private readonly byte[] png;

        public SavefilesTests()
        {
            Directory.CreateDirectory(dir);
            using (var bmp = new Bitmap(40, 30))
            using (var ms = new MemoryStream())
            {
                bmp.Save(ms, ImageFormat.Png);
                png = ms.ToArray();
            }
            page = s.OpenSettings();
        }

        public void Dispose()
        {
            // The list is copied before closing, because closing a form changes
            // Application.OpenForms while it is being enumerated.
            s.Ui.Run(() => { foreach (FSettings f in Application.OpenForms.OfType<FSettings>().ToList()) f.Close(); });
            s.Dispose();
            Directory.Delete(dir, true);
        }

        /// <summary>
        /// Polls the page's script log, skipping the first after entries so that only scripts
        /// logged since the call count, and returns the latest one that contains part; on timeout
        /// the message carries the whole log.
        /// </summary>
        private string Wait(string part, int after)
        {
            string found = null;
            s.Ui.WaitFor(() => (found = page.ScriptLog.Skip(after).LastOrDefault(x => x.Contains(part))) != null, part + " in " + string.Join("\n", page.ScriptLog));
            return found;
        }

        /// <summary>The page's call, posted to the UI thread when it opens a dialog; gives the reply that contains part.</summary>
        private string Call(string call, string part, string pick = null)
        {
            int n = page.ScriptLog.Count;
            if (pick == null) page.CallFromPage("JSInterface." + call);
            else
            {
                // Posted rather than called directly, because the call blocks inside the modal
                // dialog; PickFile then finds that dialog and answers it from this thread.
                s.Ui.Post(() => page.CallFromPage("JSInterface." + call));
                s.PickFile(pick);
            }
            return Wait(part, n);
        }

        /// <summary>
        /// Returns a path inside the test folder, writing bytes there first only when they are
        /// given, so the same helper both names a target and creates a source file.
        /// </summary>
        private string File(string name, byte[] bytes = null)
        {
            string path = Path.Combine(dir, name);
            if (bytes != null) System.IO.File.WriteAllBytes(path, bytes);
            return path;
        }

        /// <summary>The page's call that opens a folder browser, answered with folder (Mono's dialog: its path set, OK pressed).</summary>
        private string CallFolder(string call, string part, string folder)
        {
            int n = page.ScriptLog.Count;
            s.Ui.Post(() => page.CallFromPage("JSInterface." + call));
            Form dlg = null;
            // Mono shows the folder browser as a visible form whose type is named DialogForm; each
            // poll looks for it on the UI thread.
            s.Ui.WaitFor(() => (dlg = s.Ui.Run(() => Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == "DialogForm" && f.Visible))) != null, "folder dialog");
            s.Ui.Run(() =>
            {
                // The DialogForm's private owner field holds the FolderBrowserDialog; setting its
                // private selectedPath and clicking its private OK button answers it as an
                // operator would.
                object fbd = dlg.GetType().GetField("owner", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(dlg);
                typeof(FolderBrowserDialog).GetField("selectedPath", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(fbd, folder);
                ((Button)typeof(FolderBrowserDialog).GetField("okButton", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(fbd)).PerformClick();
            });
            // A null part skips the wait, for calls whose effect is checked some other way.
            return part == null ? null : Wait(part, n);
        }

        [Fact]
        public void SaveRemoteImagesFilesAndText_ToTheChosenOrGivenPath()
        {
            // Uploading first makes the download URL below serve exactly these bytes.
            ServerFixture.Post("/visitor/upload", new { name = "pic.png", content = Convert.ToBase64String(png) });
            string url = ServerFixture.Url + "/video/download?account_id=" + Config.AccountID + "&sid=" + Config.SID + "&filename=pic.png";

            string saved = File("saved.png");
            // The object is serialized twice: the inner call makes JSON text, and the outer call
            // turns that text into a JS string literal, since the page passes a string. The
            // callback must report true, and the saved image must be 40 pixels wide.
            Assert.Contains("true", Call("SaveImageLocal(" + JsonConvert.SerializeObject(JsonConvert.SerializeObject(new { kind = 1, filedata = url, filename = saved })) + ",callback)", "callback("));
            using (var img = Image.FromFile(saved)) Assert.Equal(40, img.Width);
            // A file name the server does not hold makes the callback report false, and nothing is
            // written.
            Assert.Contains("false", Call("SaveImageLocal(" + JsonConvert.SerializeObject(JsonConvert.SerializeObject(new { kind = 1, filedata = url.Replace("pic.png", "none.png"), filename = File("none.png") })) + ",callback)", "callback("));
            Assert.False(System.IO.File.Exists(File("none.png")));

            string raw = File("raw.png");
            // A data URL is written byte for byte, without re-encoding.
            Call("SaveImageExceptFormatLocal(" + JsonConvert.SerializeObject(JsonConvert.SerializeObject(new { kind = 1, filedata = "data:image/png;base64," + Convert.ToBase64String(png), filename = raw })) + ",callback)", "callback(");
            Assert.Equal(png, System.IO.File.ReadAllBytes(raw));

            // DownloadFile asks for its target in a save dialog, which is answered with
            // download.png.
            Call("DownloadFile(" + JsonConvert.SerializeObject(url) + ")", "showTip(", File("download.png"));
            Assert.Equal(png, System.IO.File.ReadAllBytes(File("download.png")));

            // HeadImg scales the image to the given 20 by 10 and saves it under the picked .jpg
            // name.
            Call("HeadImg(" + JsonConvert.SerializeObject(url) + ",20,10)", "showTip(", File("head.jpg"));
            using (var img = Image.FromFile(File("head.jpg"))) Assert.Equal(new Size(20, 10), img.Size);

            Call("SaveImgToLocal(" + JsonConvert.SerializeObject(url) + ",callback)", "SAVED_ALERT_PREFIX", File("local.png"));
            Assert.Equal(png, System.IO.File.ReadAllBytes(File("local.png")));

            // Saved again over a larger file, once the dialog's overwrite question is answered: none of the old bytes stay.
            File("local.png", new byte[png.Length * 2]);
            int n = page.ScriptLog.Count;
            s.Ui.Post(() => page.CallFromPage("JSInterface.SaveImgToLocal(" + JsonConvert.SerializeObject(url) + ",callback)"));
            // PickFile runs on its own task because it returns only after pressing the dialog's
            // button, while the overwrite question that follows must be answered from this thread.
            var pick = System.Threading.Tasks.Task.Run(() => s.PickFile(File("local.png")));
            Form box = null;
            s.Ui.WaitFor(() => (box = s.Ui.Run(() => Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == "MessageBoxForm" && f.Visible))) != null, "overwrite question");
            s.Ui.Run(() => box.Controls.OfType<Button>().First(b => b.Text == "OK").PerformClick());
            // Waiting on the task lets any exception from the pick surface here.
            pick.Wait();
            Wait("SAVED_ALERT_PREFIX", n);
            Assert.Equal(png, System.IO.File.ReadAllBytes(File("local.png")));

            string text = File("long.txt");
            // The text target is picked in the save dialog, and the callback names that file.
            Assert.Contains("long.txt", Call("SaveMessageLongTextLocal(\"{\\\"kind\\\":1}\",callback)", "callback(", text));
        }

        [Fact]
        public void PickedFilesReachTheServer_AndLocalCopiesAreMade_InTheChosenFolder()
        {
            string pic = File("pick.png", png);
            string reply = Call("ChooseFile1(1,callback)", "callback(", pic);
            // The reply has the form callback(...): Substring(9, Length - 10) removes the nine
            // characters of "callback(" and the closing parenthesis, so callback(x) of length 11
            // yields x. The first argument is a string that holds JSON and is parsed once more to
            // get the URL.
            string url = (string)JToken.Parse((string)JArray.Parse("[" + reply.Substring(9, reply.Length - 10) + "]")[0]);
            Assert.Equal(png, new System.Net.WebClient().DownloadData(url));

            Assert.Contains("/files/", Call("Upload(0,0,\"onUp\")", "onUp(", pic));
            Assert.Contains("\"name\": \"pick.png\"", Call("GetAmtImg(" + JsonConvert.SerializeObject(JsonConvert.SerializeObject(new { path = pic })) + ",\"onAmt\")", "onAmt({\"success\":true"));
            Assert.Contains("http://127.0.0.1:8080/files/", Call("uploadImage(callback,1,1)", "callback(0,", pic));
            Call("GetFileLog(" + JsonConvert.SerializeObject("{\"page\":1,\"size\":10,\"name\":\"pick\"}") + ",\"onFiles\")", "onFiles(");
            // The file log filtered by the name "pick" must list three entries from the uploads
            // above.
            Assert.Contains("\"total\":3", page.ScriptLog.Last(x => x.StartsWith("onFiles(")));

            string over = File("over.txt", new byte[] { 1 });
            // ChooseFile5 copies the picked file over the given path, so its one byte is replaced
            // by the PNG.
            Call("ChooseFile5(" + JsonConvert.SerializeObject(over) + ",callback)", "callback(", pic);
            Assert.Equal(png, System.IO.File.ReadAllBytes(over));

            // ChooseFile8 copies the given file under its name with a _100 suffix in the same
            // folder.
            Assert.Contains("pick_100.png", Call("ChooseFile8(" + JsonConvert.SerializeObject(pic) + ",callback)", "callback("));
            Assert.Equal(png, System.IO.File.ReadAllBytes(File("pick_100.png")));

            string sub = Path.Combine(dir, "sub");
            Directory.CreateDirectory(sub);
            string rec = Path.Combine(sub, "rec.wav");
            System.IO.File.WriteAllBytes(rec, png);
            // ChooseFile7 gives no reply to wait for, so the copy into the chosen folder is polled
            // for on disk instead.
            CallFolder("ChooseFile7(" + JsonConvert.SerializeObject(rec) + ",callback)", null, dir);
            s.Ui.WaitFor(() => System.IO.File.Exists(File("rec.wav")), "copy");
            Assert.Equal(png, System.IO.File.ReadAllBytes(File("rec.wav")));

            // The path is serialized and its quotes trimmed so that any escapes match the way the
            // path appears inside the reply's JSON.
            Assert.Contains(JsonConvert.SerializeObject(sub).Trim('"'), CallFolder("ChooseFile4(callback)", "callback(", sub));
            Assert.Contains("state:true", CallFolder("SelectDiccomFolder(\"onFolder\")", "onFolder(", sub));
        }
    }
}
