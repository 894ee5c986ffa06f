/*
 * Tests transferring, accepting and looking up chat sessions from the main page. Its Session
 * starts with init false, so the constructor sends InitSystem itself, with admin online and op2
 * offline. It then waits for loadNoticeCount before any fact runs. VisitorWrites posts a visitor
 * message and waits until MessageCacheManager holds it, which every fact needs before acting on
 * that visitor. Dispose also clears SettingCacheManager and AppGlobal.CurrentSelected, static
 * state the next class would otherwise inherit.
 */
using System.Linq;
using LandaTix.Code;
using LandaTix.Code.Models.Message;
using Newtonsoft.Json.Linq;
using Xunit;

namespace LandaTix.Tests
{
    /// <summary>
    /// Transfer, join, session history, the message cache's server check and the robot name
    /// (JSMain.SendFileChat.cs, JSMain.SessionTransfer.cs, JSMain.MessageCache.cs, JSMain.SqlCommands.cs) against the server stand-in.
    /// </summary>
    [Collection("ui")]
    public class TransferTests : System.IDisposable
    {
        private readonly Session s = new Session(init: false);

        public TransferTests()
        {
            // The page's init data, with the account's operators as the page passes them.
            s.Page.CallFromPage("JSCSharp.InitSystem({\"code\":0,\"chatset\":[],\"recentchatset\":[],\"maxcseqid\":0,\"maxjseqid\":0,\"maxnseqid\":0,"
                + "\"Operators\":[{\"id\":1,\"operatorname\":\"admin\",\"status\":1},{\"id\":2,\"operatorname\":\"op2\",\"status\":0}]})");
            s.WaitScript("loadNoticeCount");
        }

        public void Dispose()
        {
            s.Dispose();
            SettingCacheManager.Clear();
            AppGlobal.CurrentSelected = string.Empty;
        }

        private void VisitorWrites(string visitorid, string text)
        {
            ServerFixture.Post("/visitor/send", new { visitorid, name = "Visitor " + visitorid, text });
            // The wait matches the text as well as the visitor, so an earlier message from the
            // same visitor is not mistaken for this one.
            s.Ui.WaitFor(() => MessageCacheManager.GetMessageList(m => m.visitorid == visitorid && m.content.Contains(text)).Count > 0, "message of " + visitorid);
        }

        /// <summary>The string the callback was given, parsed.</summary>
        private JObject Callback(string part)
        {
            string line = s.WaitScript(part);
            // Strips "callback(" and ")", parses the argument as a JSON string, then parses that
            // string's text as an object.
            return JObject.Parse((string)JToken.Parse(line.Substring("callback(".Length, line.Length - "callback()".Length)));
        }

        [Fact]
        public void TransferChat_TheColleaguesPollSeesTheSession()
        {
            VisitorWrites("vtr", "hello-transfer");
            // op2 logs in directly at the server with status 1, and his sid lets the test poll as
            // op2 below.
            string sid = (string)ServerFixture.Post("/login", new { accountid = 100100, name = "op2", password = /* md5 of op2pass */ "60c3276a2ba7780ca15add5da37f88d3", status = 1 })["data"]["sid"];
            // op2's login reaches the operator cache through the poll; then he is listed
            s.Ui.WaitFor(() => SettingCacheManager.GetOperatorItem(2).status == 1, "op2 online");
            s.Page.CallFromPage("JSCSharp.GetOperatorList(\"op\",callback)");
            // op2 must be the first entry of the list the callback gets.
            Assert.Equal("op2", (string)Callback("callback(").SelectToken("data[0].opname"));

            s.Page.CallFromPage("JSCSharp.transferChat({\"visitorid\":\"vtr\",\"opid\":2,\"remark\":\"please take\"})");
            s.Ui.WaitFor(() => SessionCacheManager.GetSessionItem("vtr").currentoperatorid == 2, "transferred");
            // Polling as op2 from sequence 0 returns everything queued for him.
            JToken poll = ServerFixture.Post("/chat/chat.ashx", new { sid, cseqid = 0, jseqid = 0, nseqid = 0 })["data"];
            // The remark arrives as a message of type 11, and the change of operator as a type 7
            // message naming operator 2.
            Assert.Contains(poll["chatlist"], m => (int)m["msgtype"] == 11 && ((string)m["content"]).Contains("please take"));
            Assert.Contains(poll["generallist"], m => (int)m["msgtype"] == 7 && ((string)m["content"]).Contains("\"currentoperatorid\":2"));

            s.Page.CallFromPage("JSCSharp.GetSessionHistory(\"vtr\")");
            Assert.Contains("hello-transfer", s.WaitScript("OnGetSessionHistoryRet("));
        }

        [Fact]
        public void TransferOutAndTransferSession()
        {
            VisitorWrites("vout", "hello-out");
            s.Page.CallFromPage("JSCSharp.loadTransferOutObjects(\"100200\")");
            Assert.Contains("Admin B", s.WaitScript("loadTransferOutObjects"));
            s.Page.CallFromPage("JSCSharp.transferOutChat({\"visitorid\":\"vout\",\"opid\":3,\"targetid\":100200,\"remark\":\"\"})");
            // Transferred out to account 100200, the session's cached status becomes 0.
            s.Ui.WaitFor(() => SessionCacheManager.GetSessionItem("vout").status == 0, "turned out");
            // Queried under account 100200, the visitor's messages show operator 3 there.
            Assert.Equal(3, (int)ServerFixture.Get("/visitor/messages?visitorid=vout&accountid=100200")["operatorid"]);

            VisitorWrites("vts", "hello-ts");
            s.Page.CallFromPage("JSCSharp.TransferSession(\"vts\",2,0,\"\")");
            s.WaitScript("OnSessionTransferRet()");
            Assert.Equal(2, (int)ServerFixture.Get("/visitor/messages?visitorid=vts")["operatorid"]);
        }

        [Fact]
        public void AcceptSession_ThePageGetsTheJoinOnSuccess()
        {
            VisitorWrites("vacc", "hello-accept");
            s.Page.CallFromPage("JSCSharp.rejectChat(\"vacc\")");
            // Rejecting first leaves the session with no operator (0), so the accept below has
            // something to join.
            s.Ui.WaitFor(() => SessionCacheManager.GetSessionItem("vacc").currentoperatorid == 0, "rejected");
            s.Page.CallFromPage("JSCSharp.AcceptSession(\"vacc\")");
            Assert.Contains("\"visitorid\":\"vacc\"", s.WaitScript("OnSessionJoinRet("));
            // The page gets OnSessionJoinRet at once, but the cache changes only when the poll
            // brings the join.
            s.Ui.WaitFor(() => SessionCacheManager.GetSessionItem("vacc").currentoperatorid == Config.OperatorID, "joined, through the poll");
        }

        [Fact]
        public void GetMessageCache_DropsTheMessageTheServerHas()
        {
            VisitorWrites("vcache", "hello-cache");
            MessageItem m = MessageCacheManager.GetMessageList(x => x.visitorid == "vcache").Single();
            s.Page.CallFromPage("JSCSharp.GetMessageCache(\"vcache\",\"" + m.msgid + "\",callback)");
            Assert.Equal(m.msgid, (string)Callback("callback(")["msgid"]);
            // The reply carries code 1, and the message is then removed from the cache because the
            // server has it.
            Assert.Equal(1, (int)Callback("callback(")["code"]);
            Assert.Null(MessageCacheManager.GetMessageItem(m.msgid));
        }

        [Fact]
        public void GetRobotName_GivesTheAccountsRobot()
        {
            s.Page.CallFromPage("JSCSharp.GetRobotName(\"\",callback)");
            // The robot's name is returned under the key "Code".
            Assert.Equal("Landa Bot", (string)Callback("callback(")["Code"]);
        }
    }
}
