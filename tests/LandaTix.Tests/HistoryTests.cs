/*
 * Drives the main page's chat-history calls through a Session. A visitor message posted to
 * ServerFixture creates a cached session. The page's JSCSharp calls are then invoked, and their
 * callback scripts are awaited in the page's script log. Each test builds its own Session in the
 * constructor. Dispose clears the session, message and temp caches, so history cached by one test
 * cannot answer another test's lookups.
 */
using System.Linq;
using LandaTix.Code;
using Xunit;

namespace LandaTix.Tests
{
    /// <summary>
    /// Chat history and ending or deleting a session through the server stand-in.
    /// </summary>
    [Collection("ui")]
    public class HistoryTests : System.IDisposable
    {
        /// <summary>
        /// xUnit creates a new instance for every Fact, so each test gets its own Session.
        /// </summary>
        private readonly Session s;

        public HistoryTests()
        {
            s = new Session();
        }

        public void Dispose()
        {
            s.Dispose();
            // These caches are static, so without clearing them a later test that reused a visitor
            // id would find this test's sessions and messages.
            SessionCacheManager.Clear();
            MessageCacheManager.Clear();
            Code.Cache.TempCacheManager.Clear();
        }

        /// <summary>
        /// Posts one visitor message and polls until the cache holds a session for that id. Returns
        /// its sessionid, which the history replies are expected to contain.
        /// </summary>
        private string Visit(string visitorid, string text)
        {
            ServerFixture.Post("/visitor/send", new { visitorid = visitorid, name = "Hana", text = text });
            s.Ui.WaitFor(() => SessionCacheManager.GetSessionItem(visitorid) != null, "session");
            return SessionCacheManager.GetSessionItem(visitorid).sessionid;
        }

        [Fact]
        public void HistoryChats_PageThroughStoredSessionsAndMessages_EmptyIsCachedAsEmpty()
        {
            string sid = Visit("vhist", "history hello");
            s.Page.CallFromPage("JSCSharp.historyChats(callback,{\"visitorid\":\"vhist\"})");
            // The reply is JSON escaped inside the callback script, so each quote appears as \" in
            // the text being searched for.
            string found = s.WaitScript("\\\"visitorid\\\":\\\"vhist\\\"", "callback(");
            Assert.Contains(sid, found);
            Assert.Contains("history hello", found);
            // Exactly one message is stored: the single text that Visit posted.
            Assert.Single(MessageCacheManager.GetHistoryChatMessages("vhist", sid));

            // The history page's other calls answer from the same caches.
            s.Page.CallFromPage("JSCSharp.loadHistoryList(callback,\"vhist\")");
            Assert.Contains(sid, s.WaitScript("\\\"data\\\":[{\\\"visitorid\\\":\\\"vhist\\\""));
            s.Page.CallFromPage("JSCSharp.loadSessionInfo(callback,\"vhist\",\"" + sid + "\")");
            s.WaitScript("\\\"sessionid\\\":\\\"" + sid + "\\\",\\\"errno\\\":0");
            s.Page.CallFromPage("JSCSharp.loadHistoryInfo(callback,\"vhist\")");
            Assert.Contains("Hana", s.WaitScript("\\\"sessioncount\\\":1"));

            // A visitor with no history still gets a reply with an empty data array, and the
            // lookup leaves an empty list cached under that id.
            s.Page.CallFromPage("JSCSharp.historyMessages(callback,{\"visitorid\":\"nobody\"})");
            Assert.Contains("\\\"data\\\":[]", s.WaitScript("\\\"visitorid\\\":\\\"nobody\\\""));
            Assert.Empty(SessionCacheManager.GetHistorySessions("nobody"));
        }

        [Fact]
        public void EndChatSession_AndDeleteSession_ReachTheServerAndThePage()
        {
            string sid = Visit("vend", "bye soon");
            s.Page.CallFromPage("JSCSharp.historyChats(callback,{\"visitorid\":\"vend\"})");
            s.WaitScript("\\\"visitorid\\\":\\\"vend\\\"", "callback(");

            s.Page.CallFromPage("JSCSharp.endChatSession({\"visitorid\":\"vend\",\"sessionid\":\"" + sid + "\",\"evaluateid\":2,\"evaluateremark\":\"well served\"},callback)");
            Assert.Contains("well served", s.WaitScript("well served"));
            Assert.Equal(2, SessionCacheManager.GetHistorySessions("vend").Single().evaluateid);

            s.Page.CallFromPage("JSCSharp.deleteSession({\"visitorid\":\"vend\"})");
            Assert.Contains(sid, s.WaitScript("chatNest.sessionController.deleteSessionCallback("));
        }
    }
}
