/*
 * Exercises exports and file saves that end in a save dialog. Each test triggers a JSCSharp call
 * on the UI thread. SaveAs then finds the dialog among the open forms, fills in a path inside a
 * per-test temporary folder, clicks Save and waits until the file holds the expected text. Calls
 * that open the dialog are posted rather than run, so the test thread stays free to answer the
 * dialog. The constructor creates the folder and Dispose deletes it with its contents.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using CefSharp.WinForms;
using LandaTix.Code;
using LandaTix.Forms;
using Xunit;

namespace LandaTix.Tests
{
    /// <summary>
    /// Export chat history, chat list and session files and saving files and
    /// media. The save dialog is Mono's own: the test types the path into it and presses
    /// Save, on the UI thread its modal loop runs on.
    /// </summary>
    [Collection("ui")]
    public class ExportSaveTests : IDisposable
    {
        private readonly Session s = new Session();
        /// <summary>
        /// A fresh folder per test instance keeps written files apart and lets Dispose remove them
        /// all at once.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), "landatix-export-" + Guid.NewGuid().ToString("N"));

        public ExportSaveTests()
        {
            Directory.CreateDirectory(dir);
        }

        public void Dispose()
        {
            s.Dispose();
            Directory.Delete(dir, true);
        }

        /// <summary>Types the path into the open save dialog and presses Save; gives the file's text once it is written.</summary>
        private string SaveAs(string name, string expect)
        {
            string path = Path.Combine(dir, name);
            s.Ui.WaitFor(() => Application.OpenForms.Cast<Form>().Any(IsDialog), "save dialog");
            s.Ui.Run(() =>
            {
                Form dialog = Application.OpenForms.Cast<Form>().First(IsDialog);
                // The path goes into the dialog's editable combo box, the only one with DropDown
                // style.
                dialog.Controls.OfType<ComboBox>().Single(c => c.DropDownStyle == ComboBoxStyle.DropDown).Text = path;
                dialog.Controls.OfType<Button>().Single(b => b.Text == "Save").PerformClick();
            });
            // Both the file and the expected text must be present before the content is read back.
            s.Ui.WaitFor(() => File.Exists(path) && File.ReadAllText(path).Contains(expect), expect + " in " + path);
            return File.ReadAllText(path);
        }

        private static bool IsDialog(Form f)
        {
            // Matched by full type name, since that is the form class the save dialog runs in.
            return f.GetType().FullName == "System.Windows.Forms.CommonDialog+DialogForm";
        }

        [Fact]
        public void Export_HistoryRecordsSessionFileAndChatList_AreWrittenWhereTheDialogSays()
        {
            ServerFixture.Post("/visitor/send", new { visitorid = "vexp", name = "Ema", text = "export me" });
            s.Ui.WaitFor(() => SessionCacheManager.GetSessionItem("vexp") != null, "session");
            // The session id is read back so each export can be checked for it.
            string sid = SessionCacheManager.GetSessionItem("vexp").sessionid;

            s.Page.CallFromPage("JSCSharp.exporthistory(callback,\"{\\\"visitorid\\\":\\\"vexp\\\"}\")");
            // The history export reports one job, named history_1.txt.
            Assert.Contains("history_1.txt", s.WaitScript("\\\"count\\\":1"));
            s.Page.CallFromPage("JSCSharp.exportstatus(callback,\"{\\\"id\\\":1}\")");
            s.WaitScript("\\\"id\\\":1,\\\"operatorid\\\"");
            // getsessionlist and delstatus take the name of the page function to call back, here
            // showExports and afterDelete.
            s.Page.CallFromPage("JSCSharp.getsessionlist(\"showExports\",\"{}\")");
            Assert.Contains("history_1.txt", s.WaitScript("showExports({\"code\":0,\"data\":[{"));
            s.Page.CallFromPage("JSCSharp.delstatus(\"afterDelete\",\"{\\\"id\\\":1}\")");
            s.WaitScript("afterDelete({\"code\":0,\"data\":{\"id\":1}});");

            s.Ui.Post(() => s.Page.CallFromPage("JSCSharp.DownloadFile(\"{\\\"visitorid\\\":\\\"vexp\\\",\\\"sessionid\\\":\\\"" + sid + "\\\"}\",callback)"));
            // The session file holds the session id, visitor name and text, separated by tabs.
            Assert.Contains(sid + "\tEma\texport me", SaveAs("session.txt", "export me"));
            s.WaitScript("SessionFile_Callback('1');");

            s.Ui.Post(() => s.Page.CallFromPage("JSCSharp.ExportChatList({})"));
            // A chat list line starts with the visitor id, and SaveAs waits on the session id.
            Assert.Contains("vexp\t" + sid + "\tEma\texport me", SaveAs("chatlist.txt", sid));
            s.WaitScript("miconn.callfun('setPageLoading',false);");
        }

        [Fact]
        public void SaveFile_ViewerSaveFile_AndDownloadVideo_WriteTheFile()
        {
            string source = Path.Combine(dir, "source.txt");
            File.WriteAllText(source, "local file");
            // saveFile copies the local source file to the path typed into the dialog.
            s.Ui.Post(() => s.Page.CallFromPage("JSCSharp.saveFile(\"" + source + "\",0,\"copy.txt\")"));
            SaveAs("copy.txt", "local file");

            // The clip is uploaded to ServerFixture first so DownloadVideo has something to fetch.
            ServerFixture.Post("/visitor/upload", new { name = "clip.mp4", content = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes("video bytes")) });
            s.Ui.Post(() => s.Page.CallFromPage("JSCSharp.DownloadVideo({\"video\":\"clip.mp4\"})"));
            SaveAs("clip.mp4", "video bytes");
            s.WaitScript("showError(\"下载完成\")");

            s.Page.CallFromPage("JSCSharp.openViewer({\"items\":[{\"kind\":0,\"url\":\"http://127.0.0.1:8080/v/a.png\",\"thumburl\":\"\"}],\"index\":0})");
            // openViewer shows its own browser on FViewer, and the next call is made on that
            // browser as its page would make it.
            ChromiumWebBrowser viewer = s.Ui.Run(() => FViewer.Instance.Controls.OfType<ChromiumWebBrowser>().Single());
            // The viewer saves from a full download URL carrying the account id, sid and file
            // name.
            string url = ServerFixture.Url + "/video/download?account_id=" + Config.AccountID + "&sid=" + Config.SID + "&filename=clip.mp4";
            s.Ui.Post(() => viewer.CallFromPage("F.saveFile(\"" + url + "\",0)"));
            SaveAs("viewer.mp4", "video bytes");
            // The viewer is closed on the UI thread so it does not stay open into later tests.
            s.Ui.Run(() => FViewer.Instance.Close());
        }
    }
}
