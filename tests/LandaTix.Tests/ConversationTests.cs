/*
 * Checks the main page's conversation calls: opening a session, refreshing the chat list, listing
 * transfer targets, inviting a colleague, saving friendly operators and searching fast replies.
 * Each test drives JSCSharp calls through the Session's page. It then reads either the value a
 * call returns or the script it later sends back through miconn.callfun. VisitorWrites waits until
 * the visitor's session shows unread messages and the message cache holds them, so later steps can
 * rely on both. Dispose resets the session, message and setting caches and the current selection,
 * which tests share through static calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LandaTix.Code;
using LandaTix.Code.Models;
using Newtonsoft.Json.Linq;
using Xunit;

namespace LandaTix.Tests
{
    /// <summary>
    /// The main page's conversation calls (JSMain.cs) against the server stand-in.
    /// </summary>
    [Collection("ui")]
    public class ConversationTests : IDisposable
    {
        /// <summary>
        /// xUnit creates one instance per test, so this initialiser gives every test its own
        /// Session.
        /// </summary>
        private readonly Session s = new Session();

        public void Dispose()
        {
            s.Dispose();
            SessionCacheManager.Clear();
            MessageCacheManager.Clear();
            SettingCacheManager.Clear();
            AppGlobal.CurrentSelected = string.Empty;
        }

        /// <summary>
        /// Nothing in the client fills the operator cache yet; these are the stand-in's operators.
        /// </summary>
        private static void CacheOperators()
        {
            // The transfer lists below never include admin, and id 2 is the colleague looked up,
            // invited and saved as a friend.
            SettingCacheManager.AddOperators(new List<OperatorItem>
            {
                new OperatorItem { id = 1, operatorname = "admin", friendlyname = "Admin" },
                new OperatorItem { id = 2, operatorname = "op2", friendlyname = "Operator Two" },
            });
        }

        private void VisitorWrites(string visitorid, string text)
        {
            ServerFixture.Post("/visitor/send", new { visitorid, name = "Visitor " + visitorid, text });
            // The ?. lets the wait poll before the session exists; both the unread count and a
            // cached message must be in place.
            s.Ui.WaitFor(() => SessionCacheManager.GetSessionItem(visitorid)?.unread > 0 && MessageCacheManager.GetMessageList(m => m.visitorid == visitorid).Count > 0, "unread message of " + visitorid);
        }

        [Fact]
        public void LoadCurrentSession_GivesSessionAndMessagesAndClearsUnread()
        {
            VisitorWrites("vopen", "hello-open");
            s.Page.CallFromPage("JSCSharp.loadCurrentSession(\"vopen\")");
            string script = s.WaitScript("miconn.callfun('loadCurrentSession',");
            Assert.Contains("hello-open", script);
            Assert.Contains("Visitor vopen", script);
            // Loading the session marks its messages read and makes it the current selection.
            Assert.Equal(0, SessionCacheManager.GetSessionItem("vopen").unread);
            Assert.Equal("vopen", AppGlobal.CurrentSelected);

            CacheOperators();
            // loadOperatorInfo returns its JSON straight from the call instead of through a
            // script.
            JObject op = JObject.Parse((string)s.Page.CallFromPage("JSCSharp.loadOperatorInfo(\"2\")"));
            Assert.Equal("op2", (string)op["operatorname"]);
            // The operator lookup also resets the current selection to empty, which the test pins
            // down.
            Assert.Equal(string.Empty, AppGlobal.CurrentSelected);
        }

        [Fact]
        public void RefreshChatList_SendsTheCachedSessions()
        {
            VisitorWrites("vlist", "hello-list");
            s.Page.CallFromPage("JSCSharp.refreshChatList()");
            Assert.Contains("vlist", s.WaitScript("miconn.callfun('refreshChatList',"));
        }

        [Fact]
        public void TransferObjectsAndInviteColleague()
        {
            CacheOperators();
            // An empty filter gives every cached operator except admin. "TWO" still finds
            // "Operator Two", so matching ignores case. "admin" finds nothing because admin is
            // always left out.
            JArray all = JArray.Parse((string)s.Page.CallFromPage("JSCSharp.loadTransferObjects(\"\",1)"));
            Assert.Equal(new[] { "op2" }, all.Select(o => (string)o["operatorname"]));
            Assert.Single(JArray.Parse((string)s.Page.CallFromPage("JSCSharp.loadTransferObjects(\"TWO\",1)")));
            Assert.Empty(JArray.Parse((string)s.Page.CallFromPage("JSCSharp.loadTransferObjects(\"admin\",1)")));

            VisitorWrites("vinv", "hello-invite");
            s.Page.CallFromPage("JSCSharp.loadCurrentSession(\"vinv\")");
            // The invite applies to the session loaded just before, so loadCurrentSession has to
            // run first.
            s.Page.CallFromPage("JSCSharp.inviteColleagueChat(\"2\")");
            s.WaitScript("miconn.callfun('loadTip',\"邀请已发送\");");
            // ServerFixture's chat session record keeps the invited operator ids as the string
            // "2".
            JObject chat = ServerFixture.Post("/api/wxclient/getchatsession", new { sid = Config.SID, VisitorId = "vinv" });
            Assert.Equal("2", (string)chat["Data"]["ChatSession"]["inviteoperatorids"]);
            // The invited colleague comes back to the inviter with the visitor's status.
            s.Ui.WaitFor(() => SessionCacheManager.GetSessionItem("vinv").inviteoperatorids == "2", "invited operators");
        }

        [Fact]
        public void SaveFriendlyObjects_ThenGetFriendlyObjectsReturnsThem()
        {
            CacheOperators();
            s.Page.CallFromPage("JSCSharp.saveFriendlyObjects(\"[2]\")");
            // Kept for the run; the local database does not open here, so the page is told it
            // was not saved there.
            s.WaitScript("miconn.callfun('loadTip',\"保存失败\");");
            // getFriendlyObjects returns the saved friends as the same string that was passed in,
            // along with the robot name and the cached operators.
            JObject friends = JObject.Parse((string)s.Page.CallFromPage("JSCSharp.getFriendlyObjects()"));
            Assert.Equal("[2]", (string)friends["friends"]);
            Assert.Equal("Landa Bot", (string)friends["robotname"]);
            Assert.Contains("Operator Two", (string)friends["operatorArr"]);
        }

        [Fact]
        public void FastReplies_AreSearchedInTheCache()
        {
            // The fast replies must reach the page before the searches, which read them from the
            // cache.
            s.WaitScript("updateFastreply");
            // The search ignores case: MOMENT finds "One moment please" and leaves out "Goodbye".
            s.Page.CallFromPage("JSCSharp.searchFastreply(callback,\"MOMENT\")");
            string found = s.WaitScript("callback(");
            Assert.Contains("One moment please", found);
            Assert.DoesNotContain("Goodbye", found);
            // fastreplySearch answers through loadFastreply rather than a callback.
            s.Page.CallFromPage("JSCSharp.fastreplySearch(\"bye\")");
            Assert.Contains("Goodbye", s.WaitScript("miconn.callfun('loadFastreply',"));
            // getFastreply returns its result directly, and for "1" that result holds the greeting
            // reply.
            Assert.Contains("Hello, how can I help you?", (string)s.Page.CallFromPage("JSCSharp.getFastreply(\"1\")"));
        }
    }
}
