/*
 * Exercises the remaining JSCSharp calls of the main page. These open items in the shared FViewer
 * window, put text, HTML and images on the Windows Forms clipboard, launch an executable, save a
 * downloaded file through the save dialog and return the plain text of chat history HTML. Each
 * test calls the page and then polls through s.Ui.WaitFor, because the effects appear
 * asynchronously. The save test drives the real FileDialog through its private fields, so it
 * depends on those field names.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Forms;
using LandaTix.Forms;
using Xunit;

namespace LandaTix.Tests
{
    /// <summary>
    /// The rest of the viewer, clipboard, link, save and history-more calls (JSMain.GroupFriendViewer.cs, JSMain.ImageCopyClicks.cs, JSMain.UpdateFavorites.cs).
    /// </summary>
    [Collection("ui")]
    public class ViewerClipboardMoreTests : IDisposable
    {
        private readonly Session s = new Session();

        public void Dispose()
        {
            s.Dispose();
        }

        [Fact]
        public void ViewerElementAndOpenFile_ShowTheItems()
        {
            // FViewer is a single shared instance, so both calls replace the items of the same
            // window, and the test closes it at the end.
            FViewer viewer = FViewer.Instance;
            s.Page.CallFromPage("JSCSharp.ViewerElement({\"items\":[{\"kind\":0,\"url\":\"http://127.0.0.1:8080/v/e.png\",\"thumburl\":\"\"}],\"index\":0})");
            s.Ui.WaitFor(() => viewer.Visible && viewer.ViewerData.items.Single().url.EndsWith("/v/e.png"), "ViewerElement");
            // openFile takes content as a JSON text inside the JSON argument, hence the doubled
            // escaping. contenttype 2 is the case that is expected to open the viewer.
            s.Page.CallFromPage("JSCSharp.openFile({\"contenttype\":2,\"content\":\"{\\\"url\\\":\\\"http://127.0.0.1:8080/v/f.png\\\",\\\"thumburl\\\":\\\"\\\"}\"})");
            s.Ui.WaitFor(() => viewer.Visible && viewer.ViewerData.items.Single().url.EndsWith("/v/f.png"), "openFile");
            s.Ui.Run(() => viewer.Close());
        }

        [Fact]
        public void ClipboardCalls_LeaveTextHtmlAndImage()
        {
            s.Page.CallFromPage("JSCSharp.ToClipboard(\"true\",\"plain-clip\")");
            s.Ui.WaitFor(() => Clipboard.GetText() == "plain-clip", "ToClipboard text");
            s.Page.CallFromPage("JSCSharp.ToClipboard(\"false\",\"<i>it-html</i>\")");
            s.Ui.WaitFor(() => Html().Contains("<i>it-html</i>"), "ToClipboard html");
            s.Page.CallFromPage("JSCSharp.MainClipboard(\"main-clip\")");
            s.Ui.WaitFor(() => Clipboard.GetText() == "main-clip", "MainClipboard");
            s.Page.CallFromPage("JSCSharp.CopyHtmlToClipBoard(\"<u>u-html</u>\")");
            s.Ui.WaitFor(() => Html().Contains("<u>u-html</u>"), "CopyHtmlToClipBoard");
            s.Page.CallFromPage("JSCSharp.fastreplyCopy(\"1\")");
            // fastreplyCopy takes the quick reply with id 1 and copies its text, which must be the
            // fixed greeting compared here.
            s.Ui.WaitFor(() => Clipboard.GetText() == "Hello, how can I help you?", "fastreplyCopy");
            s.Page.CallFromPage("JSCSharp.FastreplyCopyClick({\"content\":\"<p>a&amp;b</p>\"})");
            // The HTML is turned into plain text: &amp; is decoded and the paragraph ends in a
            // newline, so <p>a&amp;b</p> becomes a&b followed by \n.
            s.Ui.WaitFor(() => Clipboard.GetText() == "a&b\n", "FastreplyCopyClick");

            string png = Path.Combine(Path.GetTempPath(), "landatix-clip.png");
            // A 2 by 2 bitmap is enough, since only the presence of an image on the clipboard is
            // checked.
            using (var bmp = new Bitmap(2, 2)) bmp.Save(png);
            s.Page.CallFromPage("JSCSharp.SetImageToClipbord(" + Newtonsoft.Json.JsonConvert.ToString(png) + ")");
            s.Ui.WaitFor(() => Clipboard.ContainsImage(), "SetImageToClipbord");
        }

        /// <summary>
        /// HTML clipboard data may come back as a UTF-8 MemoryStream or as a string, so both forms
        /// are turned into text before Contains is applied.
        /// </summary>
        private static string Html()
        {
            object data = Clipboard.GetData(DataFormats.Html);
            return data is MemoryStream ? System.Text.Encoding.UTF8.GetString(((MemoryStream)data).ToArray()) : Convert.ToString(data);
        }

        [Fact]
        public void RunApp_StartsTheApp()
        {
            string dir = Path.Combine(Path.GetTempPath(), "landatix-runapp");
            Directory.CreateDirectory(dir);
            string app = Path.Combine(dir, "app.sh"), done = Path.Combine(dir, "ran");
            File.Delete(done);
            // The shell script creates the marker file, which proves RunApp started it. The marker
            // is deleted first so a file from an earlier run cannot pass the test, and chmod makes
            // the script executable.
            File.WriteAllText(app, "#!/bin/sh\ntouch " + done + "\n");
            Process.Start("chmod", "+x " + app).WaitForExit();
            s.Page.CallFromPage("JSCSharp.RunApp(" + Newtonsoft.Json.JsonConvert.ToString(app) + ")");
            s.Ui.WaitFor(() => File.Exists(done), "the app run");
        }

        [Fact]
        public void CopyImgToFile_SavesWhereTheDialogSays()
        {
            string target = Path.Combine(Path.GetTempPath(), "landatix-saved.txt");
            File.Delete(target);
            string url = "http://127.0.0.1:8080/visitor/messages?visitorid=nobody";
            // The call runs on a worker task because CopyImgToFile shows a modal save dialog and
            // only returns after that dialog closes.
            Task call = Task.Run(() => s.Page.CallFromPage("JSCSharp.CopyImgToFile(2," + Newtonsoft.Json.JsonConvert.ToString(url) + ",\"got.txt\")"));
            s.Ui.WaitFor(() => Application.OpenForms.Cast<Form>().Any(f => f.GetType().Name == "DialogForm" && f.Visible), "save dialog");
            s.Ui.Run(() =>
            {
                Form form = Application.OpenForms.Cast<Form>().First(f => f.GetType().Name == "DialogForm");
                // The dialog form's private owner field holds the FileDialog, whose private file
                // name box and save button are filled in and clicked directly.
                object dialog = form.GetType().GetField("owner", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form);
                Type fd = typeof(FileDialog);
                ((ComboBox)fd.GetField("fileNameComboBox", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(dialog)).Text = target;
                ((Button)fd.GetField("openSaveButton", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(dialog)).PerformClick();
            });
            // call.Wait returning within 10 seconds shows that the blocked call ended after the
            // click.
            Assert.True(call.Wait(10000));
            // The expected content is downloaded separately from the same URL, so the test does
            // not fix what the server answers for an unknown visitor.
            string expected = new System.Net.WebClient().DownloadString(url);
            s.Ui.WaitFor(() => File.Exists(target) && File.ReadAllText(target) == expected, "saved file");
        }

        [Fact]
        public void ChathistoryMoreClick_GivesThePageTheFullText()
        {
            s.Page.CallFromPage("JSCSharp.ChathistoryMoreClick(\"<p>long&amp;text</p>\")");
            // The reply goes to MiChat.chathistory.moreDetail with 'success' and a JSON object
            // whose message is the plain text, with &amp; decoded and a closing \n.
            Assert.Contains("{\"message\":\"long&text\\n\"}", s.WaitScript("MiChat.chathistory.moreDetail('success',"));
        }
    }
}
