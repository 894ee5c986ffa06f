/*
 * Covers how the operator takes, hands on, invites and marks a visitor's chat. Each test posts a
 * visitor message to ServerFixture and calls a JSCSharp method from the page. It then checks the
 * session cached by SessionCacheManager, the operator the server records for the visitor, or the
 * script sent to the page. WaitFor polls because these effects arrive asynchronously. Each test
 * uses its own visitor id, and Dispose clears only the temp cache.
 */
using LandaTix.Code;
using Xunit;

namespace LandaTix.Tests
{
    /// <summary>
    /// Joining (Connect, Connect_NEW), inviting a visitor, online/offline and the history sessions.
    /// </summary>
    [Collection("ui")]
    public class InviteConnectTests : System.IDisposable
    {
        private readonly Session s;

        public InviteConnectTests()
        {
            s = new Session();
        }

        public void Dispose()
        {
            s.Dispose();
            Code.Cache.TempCacheManager.Clear();
        }

        /// <summary>
        /// Returns once the cache holds a session for the visitor, so every call that follows finds
        /// it.
        /// </summary>
        private void Visit(string visitorid, string text)
        {
            ServerFixture.Post("/visitor/send", new { visitorid, name = "Visitor " + visitorid, text });
            s.Ui.WaitFor(() => SessionCacheManager.GetSessionItem(visitorid) != null, "session of " + visitorid);
        }

        /// <summary>
        /// Reads the operatorid the server holds for the visitor: 0 after rejectChat,
        /// Config.OperatorID after Connect, and the passed id after Connect_NEW.
        /// </summary>
        private int ServerOperator(string visitorid)
        {
            return (int)ServerFixture.Get("/visitor/messages?visitorid=" + visitorid)["operatorid"];
        }

        [Fact]
        public void ConnectAndConnectNew_TakeTheChat_AndTellThePage()
        {
            Visit("vcon", "join me");
            s.Page.CallFromPage("JSCSharp.rejectChat(\"vcon\")");
            // The reject must reach the server before Connect is called, so the operator checked
            // afterwards can only come from Connect.
            s.Ui.WaitFor(() => ServerOperator("vcon") == 0, "rejected");
            s.Page.CallFromPage("JSCSharp.Connect(\"vcon\")");
            Assert.Contains("\"visitorid\":\"vcon\"", s.WaitScript("miconn.callfun('frontConnect',"));
            Assert.Equal(Config.OperatorID, ServerOperator("vcon"));

            s.Page.CallFromPage("JSCSharp.Connect_NEW(\"vcon\",2,\"to op2\")");
            // Two frontConnect scripts mark the second join. The second argument of Connect_NEW,
            // 2, becomes the server's operatorid.
            s.Ui.WaitFor(() => System.Linq.Enumerable.Count(s.Page.ScriptLog, l => l.StartsWith("miconn.callfun('frontConnect',")) == 2, "joined again");
            Assert.Equal(2, ServerOperator("vcon"));
        }

        [Fact]
        public void InviteFastInviteAndInvitePublicChat_MarkTheVisitorsChat()
        {
            Visit("vinv", "just looking");
            s.Page.CallFromPage("JSCSharp.closeChat(\"vinv\")");
            // Closing sets status to 0 first, so the status 3 checked next can only come from the
            // invite.
            s.Ui.WaitFor(() => SessionCacheManager.GetSessionItem("vinv").status == 0, "closed");
            s.Page.CallFromPage("JSCSharp.inviteChat(\"vinv\")");
            // Each invite raises invitetimes by one: 1 here, 2 after fastInviteChat, and 3 in the
            // public-invite reply.
            s.Ui.WaitFor(() => SessionCacheManager.GetSessionItem("vinv").invitetimes == 1 && SessionCacheManager.GetSessionItem("vinv").status == 3, "invited");

            s.Page.CallFromPage("JSCSharp.fastInviteChat({\"visitorid\":\"vinv\",\"content\":\"May I help you?\"})");
            s.Ui.WaitFor(() => SessionCacheManager.GetSessionItem("vinv").invitetimes == 2, "fast invited");
            // The fast invite's content reaches the visitor as their latest message.
            Assert.Equal("May I help you?", (string)ServerFixture.Get("/visitor/messages?visitorid=vinv")["messages"].Last["text"]);

            s.Page.CallFromPage("JSCSharp.invitePublicChat(callback,{\"visitorid\":\"vinv\"})");
            Assert.Contains("\\\"invitetimes\\\":3", s.WaitScript("callback("));
        }

        [Fact]
        public void ChangeState_SetsOfflineAndOnline()
        {
            Visit("vstate", "hello state");
            s.Page.CallFromPage("JSCSharp.ChangeState({\"visitorid\":\"vstate\",\"state\":0},callback)");
            // State 0 is confirmed by the echoed payload in the reply script, while state 1 is
            // confirmed in the cache.
            s.WaitScript("\\\"visitorid\\\":\\\"vstate\\\",\\\"state\\\":0");
            s.Page.CallFromPage("JSCSharp.ChangeState({\"visitorid\":\"vstate\",\"state\":1},callback)");
            s.Ui.WaitFor(() => SessionCacheManager.GetSessionItem("vstate").state == 1, "online");
        }

        [Fact]
        public void LoadHistorySessions_GivesTheSessionsMessages()
        {
            Visit("vhs", "old words");
            string sid = SessionCacheManager.GetSessionItem("vhs").sessionid;
            s.Page.CallFromPage("JSCSharp.LoadHistorySessions(\"vhs\",\"\",callback)");
            // The reply carries the session id under haveVisitorid with isSynch 1 and includes the
            // earlier message text.
            string found = s.WaitScript("\\\"haveVisitorid\\\":\\\"" + sid + "\\\",\\\"isSynch\\\":1");
            Assert.Contains("old words", found);
        }
    }
}
