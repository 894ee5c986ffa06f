/*
 * Exercises the settings window's JSInterface methods: each test opens the window through
 * Session.OpenSettings, has its page call a method, then waits in ScriptLog for the script the
 * client sends back. Calls that open a file dialog are started on a worker thread (Call with
 * dialog set) or posted with Ui.Post, so the test stays free to answer the dialog with Pick or
 * Session.PickFile. Wait's after argument, taken as ScriptLog.Count just before a call, skips
 * older scripts so a repeated callback name matches only the new reply. Exported .xls files are
 * read back with NPOI to check their rows and cells.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using CefSharp.WinForms;
using LandaTix.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NPOI.SS.UserModel;
using Xunit;

namespace LandaTix.Tests
{
    /// <summary>
    /// The settings page's records, exports, logs, uploads, QR codes, groups and other lists,
    /// called on JSInterface in the window JSCSharp.MainLoad("FSettings") opens.
    /// </summary>
    [Collection("ui")]
    public class RecordsTests : IDisposable
    {
        private readonly Session s = new Session();
        private readonly ChromiumWebBrowser page;

        public RecordsTests()
        {
            page = s.OpenSettings();
        }

        public void Dispose()
        {
            // Settings windows are closed on the UI thread before the session goes; ToList copies
            // OpenForms first because closing a form changes that collection while it is
            // enumerated.
            s.Ui.Run(() => { foreach (FSettings f in Application.OpenForms.OfType<FSettings>().ToList()) f.Close(); });
            s.Dispose();
        }

        private string Wait(string part, int after = 0)
        {
            string found = null;
            // LastOrDefault takes the newest matching script, which the assignment in the
            // predicate keeps; the failure message lists every script seen.
            s.Ui.WaitFor(() => (found = page.ScriptLog.Skip(after).LastOrDefault(x => x.Contains(part))) != null, part + " in " + string.Join("\n", page.ScriptLog));
            return found;
        }

        /// <summary>The page calls method with this JSON text as its first argument, from a worker thread as the input line calls (a dialog it opens is answered by Pick).</summary>
        private void Call(string method, string json, string rest = "", bool dialog = false)
        {
            string call = "JSInterface." + method + "(" + JsonConvert.SerializeObject(json) + rest + ")";
            // With dialog the call is not awaited, since it stays inside the modal dialog until
            // Pick answers it.
            if (dialog) Task.Run(() => page.CallFromPage(call)); else page.CallFromPage(call);
        }

        /// <summary>The operator picks the file in the dialog the call opened, which must be on the UI thread.</summary>
        private void Pick(string file)
        {
            Form dlg = null;
            s.Ui.WaitFor(() => (dlg = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == "DialogForm" && f.Visible)) != null, "file dialog");
            // InvokeRequired is read on the UI thread, so false means the dialog belongs to that
            // thread. The assert comes after PickFile so that a failing check still leaves the
            // dialog answered and closed.
            bool onUi = !s.Ui.Run(() => dlg.InvokeRequired);
            s.PickFile(file);
            Assert.True(onUi, "the dialog opens on the UI thread");
        }

        private static string TempFile(string ext)
        {
            return Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ext);
        }

        private static ISheet Sheet(string file)
        {
            using (var stream = File.OpenRead(file)) return WorkbookFactory.Create(stream).GetSheetAt(0);
        }

        [Fact]
        public void ChatRecords_ExportToXls_ImportItBack_AndClear()
        {
            string xls = TempFile(".xls");
            Call("ExportChatHistoryRecords", "{\"pageIndex\":1,\"pageSize\":2}", ",\"cb\"", true);
            Pick(xls);
            Wait("MZClient.showTip(");
            ISheet sheet = Sheet(xls);
            // LastRowNum counts from zero: 3 means four rows, row 0 holding the 内容 header in
            // column 3.
            Assert.Equal(3, sheet.LastRowNum);
            Assert.Equal("内容", sheet.GetRow(0).GetCell(3).StringCellValue);
            Assert.Equal("我想查询订单", sheet.GetRow(2).GetCell(3).StringCellValue);

            Call("importchatrecords", "{\"kind\":1,\"source\":0,\"mode\":0}", ",callback", true);
            Pick(xls);
            // Importing the exported file back answers callback(0,3); a 20-row export then reaches
            // LastRowNum 6, three rows more than the first.
            Wait("callback(0,3)");

            string again = TempFile(".xls");
            // n is taken before the call so the first export's showTip is not matched again.
            int n = page.ScriptLog.Count;
            Call("ExportChatHistoryRecords", "{\"pageIndex\":1,\"pageSize\":20}", ",\"cb\"", true);
            Pick(again);
            Wait("MZClient.showTip(", n);
            Assert.Equal(6, Sheet(again).LastRowNum);
            Assert.Equal("我想查询订单", Sheet(again).GetRow(5).GetCell(3).StringCellValue);

            Call("ClearData_Async", "{}", ",callback");
            Wait("callback()");
            string cleared = TempFile(".xls");
            n = page.ScriptLog.Count;
            Call("ExportChatHistoryRecords", "{\"pageIndex\":1,\"pageSize\":20}", ",\"cb\"", true);
            Pick(cleared);
            Wait("MZClient.showTip(", n);
            // After ClearData_Async the export has LastRowNum 1, two rows.
            Assert.Equal(1, Sheet(cleared).LastRowNum);
        }

        [Fact]
        public void MemberStatistics_ExportedWithTheDifference()
        {
            string xls = TempFile(".xls");
            // Posted to the UI thread rather than run on a worker; the save dialog is answered by
            // PickFile. Row 1, column 3 must hold 105 as a string cell.
            s.Ui.Post(() => page.CallFromPage("JSInterface.GetExportGroupMemberMessageStatistics(" + JsonConvert.SerializeObject("{\"page\":1,\"size\":2}") + ")"));
            s.PickFile(xls);
            Wait("showSuccess(");
            ISheet sheet = Sheet(xls);
            Assert.Equal(3, sheet.LastRowNum);
            Assert.Equal("105", sheet.GetRow(1).GetCell(3).StringCellValue);
        }

        [Fact]
        public void OpenFile_UploadsTheFile_AndTheFileLogListsIt()
        {
            string file = TempFile(".txt");
            File.WriteAllText(file, "records upload");
            s.Ui.Post(() => page.CallFromPage("JSInterface.OpenFile(1,callback)"));
            s.PickFile(file);
            string reply = Wait("callback(");
            // Substring(9, Length - 10) strips the nine characters of "callback(" and the closing
            // parenthesis, leaving the argument list to parse as a JSON array; its first argument
            // is a JSON string whose fname is the uploaded file's URL.
            string url = (string)JObject.Parse((string)JArray.Parse("[" + reply.Substring(9, reply.Length - 10) + "]")[0])["fname"];
            Assert.Equal("records upload", new System.Net.WebClient().DownloadString(url));

            Call("GetFileLog", "{\"page\":1,\"size\":10,\"name\":\"\"}", ",\"onFiles\"");
            // The file log must list the picked file's name; an unknown id such as 99999 answers
            // onInfo with null first.
            Assert.Contains(Path.GetFileName(file), Wait("onFiles("));
            Call("GetFileInfo", "{\"id\":99999}", ",\"onInfo\"");
            Wait("onInfo(null,");
        }

        [Fact]
        public void AccountLogs_LoginLog_InOutRecords_AndSms()
        {
            Call("GetLoginLog", "{\"page\":1,\"size\":10}");
            Assert.Contains("\"operatorname\":\"admin\"", Wait("onGetLoginLog("));
            // GetOutInRecord takes its callback's name from the JSON instead of a second argument.
            Call("GetOutInRecord", "{\"page\":1,\"size\":10,\"callback\":\"inout\"}");
            Assert.Contains("\"type\":\"in\"", Wait("inout({'success':true"));
            Call("SendCode", "{\"phone\":\"13800000000\"}", ",callback");
            Wait("callback()");
            Call("GetSms", "{\"page\":1,\"size\":10,\"type\":\"code\"}");
            Assert.Contains("\"operatorid\":1", Wait("onGetSms("));
        }

        [Fact]
        public void QRCodes_SaveCodeImage_UpdateMyQRCode_AndSaveShareQR()
        {
            page.CallFromPage("JSInterface.SaveCodeImage(\"http://127.0.0.1:8080/share/1\",callback)");
            string reply = Wait("callback(");
            // Same stripping as in the upload test; only the text after the first comma is decoded
            // as base64 into an image wider than 20 pixels.
            string base64 = (string)JArray.Parse("[" + reply.Substring(9, reply.Length - 10) + "]")[0];
            using (var img = System.Drawing.Image.FromStream(new MemoryStream(Convert.FromBase64String(base64.Substring(base64.IndexOf(',') + 1)))))
                Assert.True(img.Width > 20);

            page.CallFromPage("JSInterface.UpdateMyQRCode(\"app.onQR\")");
            Assert.Contains("http://127.0.0.1:8080/pay/100100/1/", Wait("app.onQR({'success':true"));

            string saved = TempFile(".png");
            // saveShareQR takes the URL percent-encoded; the saved PNG must be 200 by 200 and
            // decode through ZXing back to the plain URL.
            Call("saveShareQR", "http%3A%2F%2F127.0.0.1%3A8080%2Fshare%2F1", ",200,200", true);
            Pick(saved);
            Wait("saveShareQRCallback(");
            using (var img = new System.Drawing.Bitmap(saved))
            {
                Assert.Equal(200, img.Width);
                Assert.Equal(200, img.Height);
                Assert.Equal("http://127.0.0.1:8080/share/1", new ZXing.BarcodeReader().Decode(img).Text);
            }
        }

        [Fact]
        public void Groups_AddRenameOrderDelete_AndAnEmptyNameIsRefused()
        {
            Call("InsertGroupInfo", "{\"name\":\"合作伙伴\"}", ",\"onGroups\"");
            Assert.Contains("合作伙伴", Wait("onGroups("));
            Call("InsertGroupInfo", "{\"name\":\"\"}", ",\"onGroups\"");
            Wait("alert(");
            // n skips the group lists already answered, since every group call replies through
            // onGroups.
            int n = page.ScriptLog.Count;
            Call("UpdateGroupOrder", "{\"id\":1,\"order\":9}", ",\"onGroups\"");
            // Giving group 1 order 9 places it last in the list the callback returns.
            Assert.EndsWith("{\"id\":1,\"name\":\"客户群\",\"order\":9}])", Wait("onGroups(", n));
            n = page.ScriptLog.Count;
            Call("DeleteGroupInfo", "{\"id\":2}", ",\"onGroups\"");
            // After deleting id 2, 供应商 must be gone from the list, and GetMyGroups then reports
            // two groups.
            Assert.DoesNotContain("供应商", Wait("onGroups(", n));
            Call("GetMyGroups", "{\"page\":1,\"size\":10}", ",\"myGroups\"");
            Assert.Contains("\"total\":2", Wait("myGroups("));
        }

        [Fact]
        public void OtherFeatures_MoneyLog_Likes_Labels_AndUncommonInfo()
        {
            Call("GetMonetaryIncome", "{\"page\":1,\"size\":1}", ",\"money\"");
            // With size 1 the total still reports 2, so total counts every entry, not just the
            // page.
            Assert.Contains("\"total\":2", Wait("money("));
            Call("LikeFind", "{\"key\":\"回复\"}", ",callback");
            Assert.Contains("快速回复", Wait("callback("));
            Call("DelAllMemberLabel", "{\"memberid\":\"m1\"}", ",\"labels\"");
            Assert.Contains("\"count\":2", Wait("labels("));
            // Without memberid the call takes the MsgBox error branch.
            Call("DelAllMemberLabel", "{}", ",\"labels\"");
            Wait("MsgBox(");
            int n = page.ScriptLog.Count;
            Call("SetUncommonInfo", "{\"hobby\":\"chess\"}", ",callback");
            Assert.Contains("chess", Wait("callback(", n));
            n = page.ScriptLog.Count;
            Call("SettingsAPI", "{\"apikey\":\"k1\"}", ",callback");
            Assert.Contains("k1", Wait("callback(", n));
            Call("SettingsAPI", "{}", ",callback");
            // Waits from the same n as the successful call, because the error shows as a popup
            // rather than a callback.
            Wait("popup('请求失败", n);
        }
    }
}
