/*
 * Drives the remaining JSCSharp methods of the main page against ServerFixture, with one Session
 * per test. Most replies are read through Call, which returns the first script sent after the call
 * that contains the given text. A few methods return their value directly from CallFromPage.
 * Results are checked at the server, in Config's local settings, or in files on disk. Tests that
 * end the session read Config.SID first, then ask the chat endpoint, which answers code 1009 for
 * that sid.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using LandaTix.Code;
using LandaTix.Code.Common;
using LandaTix.Forms;
using Newtonsoft.Json.Linq;
using NPOI.XSSF.UserModel;
using Xunit;

namespace LandaTix.Tests
{
    /// <summary>
    /// The rest of the main page's calls: log-out, update, profile, phone, password mail,
    /// lock, remote SQL, Excel import, friends, notices and passthroughs, against the server stand-in.
    /// </summary>
    [Collection("ui")]
    public class MainrestTests : IDisposable
    {
        private readonly Session s = new Session();

        public void Dispose()
        {
            s.Dispose();
        }

        /// <summary>The page's call, then the first script after it that contains wait.</summary>
        private string Call(string call, string wait)
        {
            // Counting first means a matching script left over from an earlier call is never
            // returned.
            int n = s.Page.ScriptLog.Count;
            s.Page.CallFromPage("JSCSharp." + call);
            string found = null;
            s.Ui.WaitFor(() => (found = s.Page.ScriptLog.Skip(n).FirstOrDefault(x => x.Contains(wait))) != null, wait + " in " + string.Join("\n", s.Page.ScriptLog.Skip(n)));
            return found;
        }

        [Fact]
        public void LoginOut_EndsTheSessionAtTheServer()
        {
            string sid = Config.SID;
            // The reply carries the sid of the session that was ended.
            Assert.Contains("\\\"sid\\\":\\\"" + sid, Call("LoginOut(\"{}\",callback)", "callback("));
            Assert.Equal(1009, (int)ServerFixture.Post("/chat/chat.ashx?sid=" + sid, new { cseqid = 0 })["code"]);
        }

        [Fact]
        public void UpdateChecks_AnswerFromTheVersionData()
        {
            // From current version 1.0.0, the reply is code 1 with 2.1.0 offered. At 2.1.0, the
            // same call answers code 0.
            Assert.Contains("\\\"code\\\":1,\\\"currentVersionNumber\\\":\\\"1.0.0\\\",\\\"newVersionNumber\\\":\\\"2.1.0\\\"", Call("showUpdateWindow(\"{\\\"currentVersionNumber\\\":\\\"1.0.0\\\"}\",callback)", "callback("));
            // The file list needed to update from version 2.0.0 includes LandaTix.exe.
            Assert.Contains("LandaTix.exe", Call("DownloadFilesNeedByUpdate(\"{\\\"version\\\":\\\"2.0.0\\\"}\",callback)", "LandaTix.exe"));
            Assert.Contains("\\\"code\\\":0", Call("showUpdateWindow(\"{\\\"currentVersionNumber\\\":\\\"2.1.0\\\"}\",callback)", "\\\"code\\\":0"));
            // getAboutInfo returns its JSON directly and unescaped, so plain quotes match here.
            Assert.Contains("\"name\":\"", (string)s.Page.CallFromPage("JSCSharp.getAboutInfo()"));
            Assert.Contains("\\\"server\\\":true", Call("CheckServerURL(\"{}\",callback)", "callback("));
        }

        [Fact]
        public void OperatorName_Profile_AndPhone_AreStoredAtTheServer()
        {
            Call("SetOperatorname(\"Alice\")", "operatorname_success()");
            Call("userupdate(\"{\\\"signature\\\":\\\"On duty\\\"}\",callback)", "callback()");
            // Reads the admin operator back from the init configuration to confirm that both
            // SetOperatorname and userupdate were stored.
            JObject me = (JObject)ServerFixture.Post("/Api/WxClient/GetInitConfig?sid=" + Config.SID, new { })["data"]["Operators"].First(o => (string)o["operatorname"] == "admin");
            Assert.Equal("Alice", (string)me["friendlyname"]);
            Assert.Equal("On duty", (string)me["signature"]);
            // A name of a single space is answered with logo_message_action1 instead of
            // operatorname_success.
            Call("SetOperatorname(\" \")", "logo_message_action1(");

            // The second argument names the page function that receives the result, here bound.
            Assert.Contains("13800000001", Call("BandPhone(\"{\\\"code\\\":\\\"123456\\\",\\\"phone\\\":\\\"13800000001\\\"}\",\"bound\")", "bound("));
            Assert.Contains("\\\"success\\\":1", Call("BandPhoneAsync(\"{\\\"code\\\":\\\"123456\\\",\\\"phone\\\":\\\"13800000002\\\"}\",callback)", "callback("));
            // Without a code, the bind answers success 0.
            Call("BandPhoneAsync(\"{\\\"phone\\\":\\\"13800000003\\\"}\",callback)", "\\\"success\\\":0");
        }

        [Fact]
        public void VerifyCode_ThenPasswordMail_AndAWrongCodeIsRefused()
        {
            // Takes the six characters that follow the escaped code key in the reply. For a reply
            // holding \"code\":\"123456\", this gives 123456.
            string code = Call("GetVerifyCode(callback)", "callback(").Split(new[] { "\\\"code\\\":\\\"" }, StringSplitOptions.None)[1].Substring(0, 6);
            // A wrong code is answered through ErrorCallback instead of the success callback.
            Call("VerifyCreoAndSendPwdUpdateEmail(\"{\\\"code\\\":\\\"000000\\\"}\",callback,callback)", "ErrorCallback(");
            Assert.Contains("admin@example.com", Call("VerifyCreoAndSendPwdUpdateEmail(\"{\\\"code\\\":\\\"" + code + "\\\"}\",callback,callback)", "admin@example.com"));
        }

        [Fact]
        public void Lock_ThenUnlockWithThePassword()
        {
            Call("Lock(\"{}\",callback)", "callback(");
            // A wrong password ends in a script containing (0).
            Call("Unlock(\"{\\\"password\\\":\\\"bad\\\"}\",callback)", "(0)");
            Call("Unlock(\"{\\\"password\\\":\\\"123456\\\"}\",callback)", "callback(");
            // A fresh login made after unlocking reports locked false.
            Assert.Contains("\\\"locked\\\":false", Call("Login(\"{\\\"name\\\":\\\"admin\\\",\\\"password\\\":\\\"123456\\\"}\",callback)", "callback("));
        }

        [Fact]
        public void RemoteSql_RunsOnTheServersDatabase()
        {
            // The update run through ExecuteMySqlCmd is visible to the ExecuteSqlCmd select that
            // follows.
            Call("ExecuteMySqlCmd(\"{\\\"sql\\\":\\\"update operators set friendlyname='Boss' where operatorname='admin'\\\"}\",callback)", "\\\"Code\\\":0");
            Assert.Contains("Boss", Call("ExecuteSqlCmd(\"{\\\"sql\\\":\\\"select friendlyname from operators order by id\\\"}\",callback)", "callback("));
            // A query on a table that does not exist ends in a layer.msg script.
            Call("ExecuteSqlCmd(\"{\\\"sql\\\":\\\"select * from nothing\\\"}\",callback)", "layer.msg(");
        }

        [Fact]
        public void ExcelImport_ReadsTheWorkbook_AndTheServerKeepsTheRows()
        {
            string file = Path.Combine(Path.GetTempPath(), "import-" + Guid.NewGuid().ToString("N") + ".xlsx");
            var book = new XSSFWorkbook();
            var sheet = book.CreateSheet("Sheet1");
            // The header texts in row 0 are the keys that the ImportExcel payload below uses for
            // the data row.
            sheet.CreateRow(0).CreateCell(0).SetCellValue("名称");
            sheet.GetRow(0).CreateCell(1).SetCellValue("内容");
            sheet.CreateRow(1).CreateCell(0).SetCellValue("Greeting");
            sheet.GetRow(1).CreateCell(1).SetCellValue("Hello");
            using (var fs = File.Create(file)) book.Write(fs);

            int n = s.Page.ScriptLog.Count;
            // Posted because LoadData opens a file picker, which stays open until PickFile answers
            // it.
            s.Ui.Post(() => s.Page.CallFromPage("JSCSharp.LoadData(\"{}\",callback)"));
            s.PickFile(file);
            s.Ui.WaitFor(() => s.Page.ScriptLog.Skip(n).Any(x => x.Contains("Greeting")), "rows");
            Assert.Contains("\\\"imported\\\":1", Call("ImportExcel(\"{\\\"rows\\\":[{\\\"名称\\\":\\\"Greeting\\\",\\\"内容\\\":\\\"Hello\\\"}]}\",callback)", "imported"));
            // getBase64 returns the file's bytes as Base64 directly from the call.
            Assert.Equal(Convert.ToBase64String(File.ReadAllBytes(file)), (string)s.Page.CallFromPage("JSCSharp.getBase64(\"" + file + "\")"));
        }

        [Fact]
        public void Friends_NewNotices_AndPassthroughs_ReachTheServer()
        {
            // The second argument names the callback. The first add passes 0 as its first
            // argument, along with a list containing u9.
            Assert.Contains("u9", Call("AddFriendByQRCode(\"{\\\"qrcode\\\":\\\"u9\\\"}\",\"friends\")", "friends(0,"));
            // Adding the same code a second time is only required to produce some call to again.
            Call("AddFriendByQRCode(\"{\\\"qrcode\\\":\\\"u9\\\"}\",\"again\")", "again(");
            Call("DoCheckNewRecord_WithAuth(callback,\"{\\\"lastid\\\":0}\")", "callback(");
            // Stores v1 under k1. The later reads of k1 through LoadDataNoAuth and
            // HttpRequestToServer both return it.
            Call("ExecutePostAsync(\"{\\\"key\\\":\\\"k1\\\",\\\"value\\\":\\\"v1\\\"}\",callback)", "v1");
            Assert.Contains("v1", Call("LoadDataNoAuth(\"{\\\"key\\\":\\\"k1\\\"}\",callback)", "callback("));
            Assert.Contains("k2", Call("PostDataAsync(\"{\\\"key\\\":\\\"k2\\\",\\\"value\\\":\\\"v2\\\"}\",callback)", "callback("));
            Call("sendFriendApply(\"{\\\"userid\\\":\\\"u7\\\"}\",callback)", "u7");
            Call("createEnterpriseMember(\"{\\\"name\\\":\\\"Bob\\\"}\",callback)", "Bob");
            Call("DoInviteFriend_WithAuth(callback,\"{\\\"userid\\\":\\\"u8\\\"}\")", "callback(");
            Assert.Contains("v1", Call("HttpRequestToServer(\"{\\\"key\\\":\\\"k1\\\"}\",callback)", "callback("));
            Assert.Contains("operatorname", Call("GetUserMain(\"{}\",callback)", "callback("));
        }

        [Fact]
        public void OtherLogouts_EndTheSessionAtTheServer()
        {
            string sid = Config.SID;
            Call("apiLogout(1,\"{}\",callback)", "callback(");
            Assert.Equal(1009, (int)ServerFixture.Post("/chat/chat.ashx?sid=" + sid, new { cseqid = 0 })["code"]);
        }

        [Fact]
        public void LoginOutWithoutCallback_EndsTheSession()
        {
            string sid = Config.SID;
            // No reply script is awaited here. Instead, the server's 1009 for the sid is polled
            // until it appears.
            s.Page.CallFromPage("JSCSharp.LoginOut_NoCallback(\"{}\",callback)");
            s.Ui.WaitFor(() => (int)ServerFixture.Post("/chat/chat.ashx?sid=" + sid, new { cseqid = 0 })["code"] == 1009, "session ended");
        }

        [Fact]
        public void PageLogout_EndsTheSessionAndClosesTheWindow()
        {
            string sid = Config.SID;
            s.Page.CallFromPage("JSCSharp.logout()");
            s.AfterClose();
            s.Ui.WaitFor(() => s.Ended, "program ended");
            Assert.Equal(1009, (int)ServerFixture.Post("/chat/chat.ashx?sid=" + sid, new { cseqid = 0 })["code"]);
        }

        [Fact]
        public void SettingsAndProxy_AreKeptAndReadBack()
        {
            // The host is kept exactly as given, scheme included.
            Call("saveProxySetting(\"{\\\"UseProxy\\\":\\\"0\\\",\\\"ProxyURLHost\\\":\\\"http://127.0.0.9\\\",\\\"ProxyPort\\\":\\\"3128\\\"}\")", "loadTip");
            Assert.Equal("http://127.0.0.9", Config.GetLocalSettingValue("ProxyURLHost"));

            // The local database does not open here (its key is a hidden string): the values are kept for the run.
            Call("updatePersonalSettingsWithCallback(callback,\"{\\\"fontsize\\\":\\\"18\\\"}\")", "callback(");
            // The settings read back still carry fontsize 18.
            Assert.Contains("\\\"fontsize\\\":\\\"18\\\"", Call("getPersonalSettings(callback)", "callback("));

            // For the accepted batch, the callback's last argument is 0.
            Assert.Contains(",0)", Call("BatchUploading(\"[{\\\"paramname\\\":\\\"MaxWait\\\",\\\"paramvalue\\\":\\\"15\\\"}]\",callback)", "callback("));
            // GetSystemSettings returns an HttpResult directly. Its Html holds the server's JSON,
            // which is checked after the two page calls.
            HttpResult read = (HttpResult)s.Page.CallFromPage("JSCSharp.GetSystemSettings([])");
            Call("ready()", "bindFrm");
            Call("FrameLoaded(false,{})", "showError(");
            Assert.Contains("\"paramvalue\":\"15\"", read.Html);
        }

        [Fact]
        public void ScreenShotCompleted_ReachesThePage_AndSendScreencutSendsToTheOpenConversation()
        {
            string file = Path.Combine(Path.GetTempPath(), "shot-" + Guid.NewGuid().ToString("N") + ".png");
            using (var bmp = new Bitmap(8, 8)) bmp.Save(file);
            IntPtr p = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(COPYDATASTRUCT)));
            // The message text is ScreenShotCompleted followed by the file name, with nothing
            // between them.
            Marshal.StructureToPtr(new COPYDATASTRUCT { lpData = "ScreenShotCompleted" + Path.GetFileName(file) }, p, false);
            // WndProc is not public, so it is invoked through reflection on the UI thread, with a
            // WM_COPYDATA message addressed to the main window's handle.
            s.Ui.Run(() => typeof(FMain).GetMethod("WndProc", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(s.Main, new object[] { Message.Create(s.Main.Handle, FMain.WM_COPYDATA, IntPtr.Zero, p) }));
            Assert.Contains(Path.GetFileName(file), s.WaitScript("onScreenShotSuccess"));
            Call("changeScreenShortCut(\"Ctrl+A\")", "loadTip");
            // The new shortcut is stored under HotKeyScreenShot as 2|65.
            Assert.Equal("2|65", Config.GetLocalSettingValue("HotKeyScreenShot"));
            Call("completeNotify(true)", "screenShotCompleted(");

            ServerFixture.Post("/visitor/send", new { visitorid = "vshot", name = "Ann", text = "hi" });
            s.Ui.WaitFor(() => SessionCacheManager.GetSessionItem("vshot") != null, "session");
            // This makes vshot the open conversation, which sendScreencut sends to. The image
            // reaches the visitor as contenttype 1.
            s.Page.CallFromPage("JSCSharp.loadCurrentSession(\"vshot\")");
            s.Page.CallFromPage("JSCSharp.sendScreencut(\"{}\")");
            s.Ui.WaitFor(() => ServerFixture.Get("/visitor/messages?visitorid=vshot")["messages"].Any(m => (int)m["contenttype"] == 1), "the image at the visitor");
        }

        [Fact]
        public void SoundAvatarGroupsAndForms_ReachTheirPlaces()
        {
            string sound = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".mp3");
            File.WriteAllBytes(sound, new byte[1000]);
            int n = s.Page.ScriptLog.Count;
            s.Ui.Post(() => s.Page.CallFromPage("JSCSharp.customSound(\"custom\")"));
            s.PickFile(sound);
            s.Ui.WaitFor(() => s.Page.ScriptLog.Skip(n).Any(x => x.StartsWith("customSoundChanged(")), "customSoundChanged");
            // The picked file is copied byte for byte into CustomSoundDir under the given name,
            // keeping its extension.
            Assert.Equal(File.ReadAllBytes(sound), File.ReadAllBytes(Path.Combine(Config.CustomSoundDir, "custom.mp3")));

            string pic = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".png");
            using (var bmp = new Bitmap(8, 8)) bmp.Save(pic);
            // Backslashes are doubled so the Windows path survives as a JavaScript string literal.
            Assert.Contains("http://127.0.0.1:8080/files/", Call("UploadFile(\"" + pic.Replace("\\", "\\\\") + "\")", "uploadFileComplete"));

            // Adding user 7 gives a member list containing "1" and "7". After QuitGroup, "1" is no
            // longer in the list.
            Assert.Contains("\"1\",\"7\"", Call("AddGroupMember(\"{\\\"groupid\\\":\\\"g1\\\",\\\"userid\\\":\\\"7\\\"}\",\"added\")", "added(0,"));
            Call("RemoveGroupMember(\"{\\\"groupid\\\":\\\"g1\\\",\\\"userid\\\":\\\"8\\\"}\",\"removed\")", "removed(");
            Assert.DoesNotContain("\"1\"", Call("QuitGroup(\"{\\\"groupid\\\":\\\"g1\\\"}\",\"quit\")", "quit(0,"));

            Call("OpenNewForm_Verify(\"{\\\"name\\\":\\\"report\\\"}\",callback)", "callback(");
        }
    }
}
