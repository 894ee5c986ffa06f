/*
 * Checks service evaluation and the blacklist. A visitor message from ServerFixture opens a
 * session. JSCSharp calls then invite, record or read an evaluation, or blacklist the visitor.
 * Each test waits on the session cache, on scripts sent to the page, or on ServerFixture's answer.
 */
using System.Linq;
using LandaTix.Code;
using Xunit;

namespace LandaTix.Tests
{
    /// <summary>
    /// Service evaluation and blacklist (JSMain.SendFileChat.cs, JSMain.MessageCrmHistory.cs) against the server stand-in.
    /// </summary>
    [Collection("ui")]
    public class EvaluateTests : System.IDisposable
    {
        private readonly Session s;

        public EvaluateTests()
        {
            s = new Session();
        }

        public void Dispose()
        {
            s.Dispose();
        }

        private void VisitorWrites(string visitorid, string text)
        {
            ServerFixture.Post("/visitor/send", new { visitorid, name = "Visitor " + visitorid, text });
            s.Ui.WaitFor(() => SessionCacheManager.GetSessionItem(visitorid) != null, "session of " + visitorid);
        }

        /// <summary>
        /// Counts updateSessionItem scripts for one visitor, so a test can wait for a new one after
        /// an action whose only visible effect is that push.
        /// </summary>
        private int SessionUpdates(string visitorid)
        {
            return s.Page.ScriptLog.Count(x => x.Contains("updateSessionItem") && x.Contains("\"visitorid\":\"" + visitorid + "\""));
        }

        [Fact]
        public void InviteScoreEvaluateAndEvaluateInfo()
        {
            VisitorWrites("vev", "hello-ev");
            // Taken before the invitation, so only an update sent after it ends the wait.
            int updates = SessionUpdates("vev");
            s.Page.CallFromPage("JSCSharp.inviteScore({\"visitorid\":\"vev\"})");
            s.Ui.WaitFor(() => SessionUpdates("vev") > updates, "invitation answered");
            s.Page.CallFromPage("JSCSharp.evaluateChat({\"visitorid\":\"vev\",\"evaluateid\":3,\"evaluateremark\":\"ok\"})");
            s.Ui.WaitFor(() => SessionCacheManager.GetSessionItem("vev").evaluateid == 3, "evaluated");
            // chatEvaluate answers through callback with the session as escaped JSON that holds
            // the new evaluateid.
            s.Page.CallFromPage("JSCSharp.chatEvaluate({\"visitorid\":\"vev\",\"evaluateid\":5,\"evaluateremark\":\"good\"},callback)");
            Assert.Contains("evaluateid\\\":5", s.WaitScript("callback("));
            // getEvaluateInfo returns its JSON directly, built from line type 0 and this client's
            // Config.OperatorID.
            Assert.Equal("{\"linetypeid\":0,\"opid\":" + Config.OperatorID + "}", s.Page.CallFromPage("JSCSharp.getEvaluateInfo(\"vev\")"));
        }

        [Fact]
        public void BlacklistedVisitorIsRefused()
        {
            VisitorWrites("vblk", "hello-blk");
            s.Page.CallFromPage("JSCSharp.setBlackInfo({\"visitorid\":\"vblk\",\"isblack\":1})");
            s.Ui.WaitFor(() => SessionCacheManager.GetSessionItem("vblk").isblack == 1, "blacklisted");
            // Once the page gets setPageLoading false, ServerFixture refuses the blacklisted
            // visitor's next message.
            s.WaitScript("'setPageLoading',false");
            Assert.False((bool)ServerFixture.Post("/visitor/send", new { visitorid = "vblk", text = "again" })["ok"]);
        }
    }
}
