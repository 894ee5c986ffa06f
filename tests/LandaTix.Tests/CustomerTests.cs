/*
 * Checks the customer, CRM, token, leave-message and export calls end to end. Each test calls a
 * JSCSharp method as the page would and waits for the reply script or callback holding data from
 * ServerFixture. The profile test shows that a customer saved through the chat is cached and then
 * returned by every CRM read. The CRM test walks add, duplicate add, updates, follow-up and
 * listing. The token test replays a token after refreshing it. The leave test follows the
 * untreated count pushed to the page.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using LandaTix.Code;
using NPOI.HSSF.UserModel;
using Xunit;

namespace LandaTix.Tests
{
    /// <summary>
    /// Customers in the chat (JSMain.CustomerCrm.cs, JSMain.RobotDicts.cs), CRM management
    /// (JSMain.MessageCrmHistory.cs through the Crm*Dispose classes), the CRM token (JSMain.JS_Tokens.cs),
    /// leave messages and the online-time export (JSMain.SessionFileOnlineExport.cs)
    /// against the server stand-in.
    /// </summary>
    [Collection("ui")]
    public class CustomerTests : IDisposable
    {
        /// <summary>
        /// Dispose only closes the Session; these tests clear no cache.
        /// </summary>
        private readonly Session s = new Session();

        public void Dispose()
        {
            s.Dispose();
        }

        [Fact]
        public void CustomerProfile_SavedThroughTheChat_IsWhatTheServerGivesBack()
        {
            ServerFixture.Post("/visitor/send", new { visitorid = "vcus", name = "Zoe", text = "hello" });
            // The session appearing in the cache shows that the visitor's message arrived before
            // the CRM calls run.
            s.Ui.WaitFor(() => SessionCacheManager.GetSessionItem("vcus") != null, "session");

            s.Page.CallFromPage("JSCSharp.LoadCustomerCRM(\"vcus\",callback)");
            // The reply comes in a LoadCustomers script, and the wait needs both status 0 and the
            // name the visitor gave.
            Assert.Contains("\"name\": \"Zoe\"", s.WaitScript("\"status\": 0", "LoadCustomers("));
            // The customer JSON is escaped twice: once as a C# literal and once as a JS string
            // literal inside the call.
            s.Page.CallFromPage("JSCSharp.SaveCustomerInfo(\"{\\\"customer_info\\\":\\\"vcus\\\",\\\"visitorid\\\":\\\"vcus\\\",\\\"name\\\":\\\"Zoe Lane\\\",\\\"tel\\\":\\\"555\\\"}\")");
            // The save is confirmed in CRMCacheManager before any CRM read goes out.
            s.Ui.WaitFor(() => CRMCacheManager.GetCustomerItem("vcus")?.name == "Zoe Lane", "saved customer cached");
            s.Page.CallFromPage("JSCSharp.loadCRMInfo(callback,\"vcus\")");
            // loadCRMInfo, getCRMInfo and leaveGetSingleCustomer all answer through callback with
            // JSON embedded as a string, hence the escaped quotes. Only leaveGetSingleCustomer's
            // expected payload has a space after the colon.
            Assert.Contains("\\\"errno\\\":0", s.WaitScript("Zoe Lane", "callback("));
            s.Page.CallFromPage("JSCSharp.getCRMInfo(callback,\"vcus\")");
            s.WaitScript("\\\"tel\\\":\\\"555\\\"", "callback(");
            s.Page.CallFromPage("JSCSharp.leaveGetSingleCustomer(callback,\"vcus\")");
            s.WaitScript("\\\"tel\\\": \\\"555\\\"", "callback(");
        }

        [Fact]
        public void Crm_AddUpdateFollowAndList_AnswerThePage()
        {
            // The wait needs crmReady's reply to carry the operators before any customer is added.
            s.Page.CallFromPage("JSCSharp.crmReady(\"{}\")");
            s.WaitScript("\"operators\"", "miconn.callfun('crmReady'");
            s.Page.CallFromPage("JSCSharp.crmAddCustomer(callback,\"{\\\"visitorid\\\":\\\"c1\\\",\\\"name\\\":\\\"Acme\\\"}\")");
            s.WaitScript("Acme", "callback(");
            // Adding the same visitorid a second time is refused with a "customer exists" reply.
            s.Page.CallFromPage("JSCSharp.crmAddCustomer(callback,\"{\\\"visitorid\\\":\\\"c1\\\",\\\"name\\\":\\\"Again\\\"}\")");
            s.WaitScript("customer exists", "callback(");
            s.Page.CallFromPage("JSCSharp.crmSingleUpdate(callback,\"{\\\"visitorid\\\":\\\"c1\\\",\\\"level\\\":\\\"gold\\\"}\")");
            s.WaitScript("gold", "callback(");
            // The batch updates c1 and creates c2 named Beta, and the reply counts both.
            s.Page.CallFromPage("JSCSharp.crmBatchUpdate(callback,\"[{\\\"visitorid\\\":\\\"c1\\\",\\\"tel\\\":\\\"1\\\"},{\\\"visitorid\\\":\\\"c2\\\",\\\"name\\\":\\\"Beta\\\"}]\")");
            s.WaitScript("\\\"count\\\":2", "callback(");
            s.Page.CallFromPage("JSCSharp.crmAddFollow(\"{\\\"visitorid\\\":\\\"c1\\\",\\\"content\\\":\\\"called back\\\"}\")");
            s.WaitScript("called back", "miconn.callfun('crmAddFollow'");
            s.Page.CallFromPage("JSCSharp.crmGetSingleCustomer(\"{\\\"visitorid\\\":\\\"c1\\\"}\")");
            // The returned customer carries both the level from the single update and the
            // follow-up text.
            Assert.Contains("called back", s.WaitScript("gold", "miconn.callfun('crmGetSingleCustomer'"));
            s.Page.CallFromPage("JSCSharp.crmGetCustomers(\"{}\")");
            Assert.Contains("Beta", s.WaitScript("\"count\":2", "miconn.callfun('crmGetCustomers'"));
        }

        [Fact]
        public void CrmToken_IsIssuedAndRefreshed_AndAStaleOneEndsTheRound()
        {
            s.Page.CallFromPage("JSCSharp.JS_GetToken(\"{\\\"from\\\":\\\"crm\\\"}\",callback)");
            // The token is cut from the first callback: the text after the CheckCode key, 32
            // characters long.
            string got = s.WaitScript("CheckCode", "callback(");
            Assert.Contains("\\\"EmpName\\\":\\\"Admin\\\"", got);
            string token = got.Split(new[] { "\\\"CheckCode\\\":\\\"" }, StringSplitOptions.None)[1].Substring(0, 32);

            s.Page.CallFromPage("JSCSharp.JS_RefreshToken(\"{\\\"EmpID\\\":\\\"1\\\",\\\"CheckCode\\\":\\\"" + token + "\\\"}\",callback)");
            // The callbacks are counted rather than matched, since both contain CheckCode; a
            // second one shows that the refresh answered.
            s.Ui.WaitFor(() => s.Page.ScriptLog.Count(x => x.StartsWith("callback(") && x.Contains("CheckCode")) == 2, "refreshed token");
            // Reusing the first token after the refresh ends the round with a tip text instead of
            // a callback.
            s.Page.CallFromPage("JSCSharp.JS_RefreshCRMTokenByCustomerTabLogin(\"{\\\"EmpID\\\":\\\"1\\\",\\\"CheckCode\\\":\\\"" + token + "\\\"}\",callback)");
            s.WaitScript("MiChatClient.CloseRound('保存失败');");
            s.Page.CallFromPage("JSCSharp.JS_SetSessionData(\"{\\\"EmpID\\\":\\\"1\\\",\\\"name\\\":\\\"x\\\"}\",callback)");
            // JS_GetToken with an empty request opens a window with that same text and the tag
            // "error". The test finds it among the open forms and closes it on the UI thread.
            s.Page.CallFromPage("JSCSharp.JS_GetToken(\"\",callback)");
            s.Ui.WaitFor(() => Application.OpenForms.Cast<Form>().Any(f => f.Text == "保存失败" && (string)f.Tag == "error"), "token error window");
            s.Ui.Run(() => Application.OpenForms.Cast<Form>().First(f => (string)f.Tag == "error").Close());
        }

        [Fact]
        public void LeaveMessages_ListUpdateAndMarkAll_TheUntreatedCountFollows()
        {
            // Status 0 lists untreated leave messages, and one is already present before this test
            // adds another.
            s.Page.CallFromPage("JSCSharp.leaveGetLeaveMsg(callback,\"{\\\"status\\\":\\\"0\\\"}\")");
            s.WaitScript("Please call me back.", "callback(");
            ServerFixture.Post("/visitor/leave", new { visitorid = "vl", name = "Lee", text = "call me" });
            // The new leave message pushes the untreated count, now 2, to the page.
            s.WaitScript("{\"untreatedleave\":2}");
            // Setting id 1 to status 1 gives a reply with handleoid 1 and lowers the pushed count
            // to 1.
            s.Page.CallFromPage("JSCSharp.leaveUpdateLeaveMsg(callback,\"{\\\"id\\\":1,\\\"status\\\":1}\")");
            s.WaitScript("\\\"handleoid\\\":1", "callback(");
            s.WaitScript("{\"untreatedleave\":1}");
            // An unknown id is reported through the callback with an error text.
            s.Page.CallFromPage("JSCSharp.leaveUpdateLeaveMsg(callback,\"{\\\"id\\\":99,\\\"status\\\":1}\")");
            s.WaitScript("no such leave message", "callback(");
            // Only one message is still untreated, so mark-all counts 1 and the pushed count falls
            // to 0.
            s.Page.CallFromPage("JSCSharp.leaveMarkAllDispose(callback,\"{}\")");
            s.WaitScript("\\\"count\\\":1", "callback(");
            s.WaitScript("{\"untreatedleave\":0}");
        }

        [Fact]
        public void OnlineTimeExport_WritesAReadableXls()
        {
            // A random file name keeps this export apart from any other run.
            string path = Path.Combine(Path.GetTempPath(), "landatix-online-" + Guid.NewGuid().ToString("N") + ".xls");
            // Posted to the UI thread so the test can go on to answer the file picker while the
            // export waits on it.
            s.Ui.Post(() => s.Page.CallFromPage("JSCSharp.stsOnlinetimeExport(\"{\\\"otext\\\":{\\\"oprname\\\":\\\"客服\\\",\\\"total\\\":\\\"总时长\\\"},\\\"dataList\\\":[{\\\"oprname\\\":\\\"admin\\\",\\\"total\\\":\\\"02:30\\\"}]}\")"));
            s.PickFile(path);
            s.WaitScript("CheckExExcel_Callback('1');");
            using (var stream = File.OpenRead(path))
            {
                // Row 0 holds the header texts from otext and row 1 the data; column 1 is the
                // total.
                var sheet = new HSSFWorkbook(stream).GetSheetAt(0);
                Assert.Equal("总时长", sheet.GetRow(0).GetCell(1).StringCellValue);
                Assert.Equal("02:30", sheet.GetRow(1).GetCell(1).StringCellValue);
            }
            File.Delete(path);
        }
    }
}
