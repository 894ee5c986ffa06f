using System;
using System.IO;
using System.Linq;
using LandaTix.Code;
using Newtonsoft.Json.Linq;
using NPOI.XSSF.UserModel;
using Xunit;

namespace LandaTix.Tests
{
    /// <summary>
    /// The rest of the main page's calls (issue 16): log-out, update, profile, phone, password mail,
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
            Assert.Contains("\\\"sid\\\":\\\"" + sid, Call("LoginOut(\"{}\",callback)", "callback("));
            Assert.Equal(1009, (int)ServerFixture.Post("/chat/chat.ashx?sid=" + sid, new { cseqid = 0 })["code"]);
        }

        [Fact]
        public void UpdateChecks_AnswerFromTheVersionData()
        {
            Assert.Contains("\\\"code\\\":1,\\\"currentVersionNumber\\\":\\\"1.0.0\\\",\\\"newVersionNumber\\\":\\\"2.1.0\\\"", Call("showUpdateWindow(\"{\\\"currentVersionNumber\\\":\\\"1.0.0\\\"}\",callback)", "callback("));
            Assert.Contains("LandaTix.exe", Call("DownloadFilesNeedByUpdate(\"{\\\"version\\\":\\\"2.0.0\\\"}\",callback)", "LandaTix.exe"));
            Assert.Contains("\\\"code\\\":0", Call("showUpdateWindow(\"{\\\"currentVersionNumber\\\":\\\"2.1.0\\\"}\",callback)", "\\\"code\\\":0"));
            Assert.Contains("\"name\":\"", (string)s.Page.CallFromPage("JSCSharp.getAboutInfo()"));
        }

        [Fact]
        public void OperatorName_Profile_AndPhone_AreStoredAtTheServer()
        {
            Call("SetOperatorname(\"Alice\")", "operatorname_success()");
            Call("userupdate(\"{\\\"signature\\\":\\\"On duty\\\"}\",callback)", "callback()");
            JObject me = (JObject)ServerFixture.Post("/Api/WxClient/GetInitConfig?sid=" + Config.SID, new { })["data"]["Operators"].First(o => (string)o["operatorname"] == "admin");
            Assert.Equal("Alice", (string)me["friendlyname"]);
            Assert.Equal("On duty", (string)me["signature"]);
            Call("SetOperatorname(\" \")", "logo_message_action1(");

            Assert.Contains("13800000001", Call("BandPhone(\"{\\\"code\\\":\\\"123456\\\",\\\"phone\\\":\\\"13800000001\\\"}\",\"bound\")", "bound("));
            Assert.Contains("\"exist\":true", Call("CheckPhoneExist(\"{\\\"phone\\\":\\\"13800000001\\\"}\",callback)", "\"exist\":"));
        }

        [Fact]
        public void VerifyCode_ThenPasswordMail_AndAWrongCodeIsRefused()
        {
            string code = Call("GetVerifyCode(callback)", "callback(").Split(new[] { "\\\"code\\\":\\\"" }, StringSplitOptions.None)[1].Substring(0, 6);
            Call("VerifyCreoAndSendPwdUpdateEmail(\"{\\\"code\\\":\\\"000000\\\"}\",callback,callback)", "ErrorCallback(");
            Assert.Contains("admin@example.com", Call("VerifyCreoAndSendPwdUpdateEmail(\"{\\\"code\\\":\\\"" + code + "\\\"}\",callback,callback)", "admin@example.com"));
        }

        [Fact]
        public void Lock_ThenUnlockWithThePassword()
        {
            Call("Lock(\"{}\",callback)", "callback(");
            Call("Unlock(\"{\\\"password\\\":\\\"bad\\\"}\",callback)", "(0)");
            Call("Unlock(\"{\\\"password\\\":\\\"123456\\\"}\",callback)", "callback(");
        }

        [Fact]
        public void RemoteSql_RunsOnTheServersDatabase()
        {
            Call("ExecuteMySqlCmd(\"{\\\"sql\\\":\\\"update operators set friendlyname='Boss' where operatorname='admin'\\\"}\",callback)", "\\\"Code\\\":0");
            Assert.Contains("Boss", Call("ExecuteSqlCmd(\"{\\\"sql\\\":\\\"select friendlyname from operators order by id\\\"}\",callback)", "callback("));
            Call("ExecuteSqlCmd(\"{\\\"sql\\\":\\\"select * from nothing\\\"}\",callback)", "layer.msg(");
        }

        [Fact]
        public void ExcelImport_ReadsTheWorkbook_AndTheServerKeepsTheRows()
        {
            string file = Path.Combine(Path.GetTempPath(), "import-" + Guid.NewGuid().ToString("N") + ".xlsx");
            var book = new XSSFWorkbook();
            var sheet = book.CreateSheet("Sheet1");
            sheet.CreateRow(0).CreateCell(0).SetCellValue("名称");
            sheet.GetRow(0).CreateCell(1).SetCellValue("内容");
            sheet.CreateRow(1).CreateCell(0).SetCellValue("Greeting");
            sheet.GetRow(1).CreateCell(1).SetCellValue("Hello");
            using (var fs = File.Create(file)) book.Write(fs);

            int n = s.Page.ScriptLog.Count;
            s.Ui.Post(() => s.Page.CallFromPage("JSCSharp.LoadData(\"{}\",callback)"));
            s.PickFile(file);
            s.Ui.WaitFor(() => s.Page.ScriptLog.Skip(n).Any(x => x.Contains("Greeting")), "rows");
            Assert.Contains("\\\"imported\\\":1", Call("ImportExcel(\"{\\\"rows\\\":[{\\\"名称\\\":\\\"Greeting\\\",\\\"内容\\\":\\\"Hello\\\"}]}\",callback)", "imported"));
            Assert.Equal(Convert.ToBase64String(File.ReadAllBytes(file)), (string)s.Page.CallFromPage("JSCSharp.getBase64(\"" + file + "\")"));
        }

        [Fact]
        public void Friends_NewNotices_AndPassthroughs_ReachTheServer()
        {
            Assert.Contains("u9", Call("AddFriendByQRCode(\"{\\\"qrcode\\\":\\\"u9\\\"}\",\"friends\")", "friends(0,"));
            Call("AddFriendByQRCode(\"{\\\"qrcode\\\":\\\"u9\\\"}\",\"again\")", "again(");
            Call("DoCheckNewRecord_WithAuth(callback,\"{\\\"lastid\\\":0}\")", "callback(");
            Call("ExecutePostAsync(\"{\\\"key\\\":\\\"k1\\\",\\\"value\\\":\\\"v1\\\"}\",callback)", "v1");
            Assert.Contains("v1", Call("LoadDataNoAuth(\"{\\\"key\\\":\\\"k1\\\"}\",callback)", "callback("));
        }
    }
}
