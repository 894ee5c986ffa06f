/*
 * Drives the main page's chat actions by calling JSCSharp methods as the page would. Each test
 * then checks the effect in the session and message caches, in the scripts sent back to the page,
 * or in what ServerFixture holds. Two helpers build the traffic. VisitorWrites posts a visitor
 * message and waits until it is in the message cache. OperatorSends pushes an operator message
 * through sendText and waits for its cached state to reach 4. Dispose empties both caches and the
 * current selection so that one test's visitors do not carry into the next.
 */
using System.Linq;
using LandaTix.Code;
using LandaTix.Code.Enums;
using LandaTix.Code.Models.Message;
using LandaTix.Code.Models.Message.Chat;
using Newtonsoft.Json;
using Xunit;

namespace LandaTix.Tests
{
    /// <summary>
    /// The main page's chat actions (JSMain.SendFileChat.cs, JSMain.MessageCrmHistory.cs) against the server stand-in.
    /// </summary>
    [Collection("ui")]
    public class ChatActionTests : System.IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance of the class for every test, so each test opens its own
        /// Session and disposes it.
        /// </summary>
        private readonly Session s;

        public ChatActionTests()
        {
            s = new Session();
        }

        public void Dispose()
        {
            s.Dispose();
            // The cache managers are reached through static calls, so their contents would outlive
            // this Session unless cleared here.
            SessionCacheManager.Clear();
            MessageCacheManager.Clear();
            AppGlobal.CurrentSelected = string.Empty;
        }

        private void VisitorWrites(string visitorid, string text)
        {
            ServerFixture.Post("/visitor/send", new { visitorid, name = "Visitor " + visitorid, text });
            // Waits on the cache rather than the page: the message counts as arrived only once a
            // cached item for this visitor holds the text.
            s.Ui.WaitFor(() => MessageCacheManager.GetMessageList(m => m.visitorid == visitorid && m.content.Contains(text)).Count > 0, "message of " + visitorid);
        }

        private MessageItem OperatorSends(string visitorid, string text)
        {
            // The item carries its msgid before it is sent, which lets the wait below look the
            // same message up in the cache.
            MessageItem msg = Conversation.BuildMessageItem(EnumMsgType.operatormsg, new TextMessage { visitorid = visitorid, sender = Config.OperatorID.ToString(), content = text });
            s.Page.CallFromPage("JSCSharp.sendText(" + JsonConvert.SerializeObject(msg) + ")");
            // The ?. lets the wait poll before the item is cached, and 4 is the state the wait
            // takes as sent.
            s.Ui.WaitFor(() => MessageCacheManager.GetMessageItem(msg.msgid)?.state == 4, "sent");
            return msg;
        }

        [Fact]
        public void LoadMoreMessageAndSetMsgReaded()
        {
            VisitorWrites("vmore", "hello-more");
            // With the cache emptied, the message can only come back through loadMoreMessage, not
            // from the earlier push.
            MessageCacheManager.Clear();
            s.Page.CallFromPage("JSCSharp.loadMoreMessage(callback,\"vmore\",\"\")");
            Assert.Contains("hello-more", s.WaitScript("callback("));
            // Single also asserts that the reload added exactly one cached copy.
            MessageItem item = MessageCacheManager.GetMessageList(m => m.visitorid == "vmore").Single();

            s.Page.CallFromPage("JSCSharp.setMsgReaded(\"" + item.msgid + "\")");
            // The read flag is asserted with no wait, so the test expects setMsgReaded to update
            // the cache before CallFromPage returns.
            Assert.Equal(1, MessageCacheManager.GetMessageItem(item.msgid).read);
        }

        [Fact]
        public void AcceptRejectDirectAndCloseChat()
        {
            VisitorWrites("vact", "hello-act");
            s.Page.CallFromPage("JSCSharp.rejectChat(\"vact\")");
            // Rejecting leaves status 2 and no operator; accepting must then set the current
            // operator to this client's Config.OperatorID.
            s.Ui.WaitFor(() => SessionCacheManager.GetSessionItem("vact").status == 2 && SessionCacheManager.GetSessionItem("vact").currentoperatorid == 0, "rejected");
            s.Page.CallFromPage("JSCSharp.acceptChat(\"vact\")");
            s.Ui.WaitFor(() => SessionCacheManager.GetSessionItem("vact").currentoperatorid == Config.OperatorID, "accepted");
            Assert.Contains("\"visitorid\":\"vact\"", s.WaitScript("miconn.callfun('updateSessionItem',"));
            s.Page.CallFromPage("JSCSharp.closeChat(\"vact\")");
            // closeChat sets status 0 and directChat status 3; each wait reads the item afresh
            // from the cache.
            s.Ui.WaitFor(() => SessionCacheManager.GetSessionItem("vact").status == 0, "closed");
            s.Page.CallFromPage("JSCSharp.directChat(\"vact\")");
            s.Ui.WaitFor(() => SessionCacheManager.GetSessionItem("vact").status == 3, "direct");
        }

        [Fact]
        public void SetTopPinsTheSession()
        {
            VisitorWrites("vtop", "hello-top");
            s.Page.CallFromPage("JSCSharp.setTop(callback,\"vtop\")");
            // istop only needs to be non-zero, and its actual value is then matched in the
            // updateSessionItem script.
            s.Ui.WaitFor(() => SessionCacheManager.GetSessionItem("vtop").istop != 0, "pinned");
            Assert.Contains("\"istop\":" + SessionCacheManager.GetSessionItem("vtop").istop, s.WaitScript("miconn.callfun('updateSessionItem',"));
            // A second setTop on the same visitor toggles the pin back off.
            s.Page.CallFromPage("JSCSharp.setTop(callback,\"vtop\")");
            s.Ui.WaitFor(() => SessionCacheManager.GetSessionItem("vtop").istop == 0, "unpinned");
        }

        [Fact]
        public void UndoAndResendMessage()
        {
            VisitorWrites("vundo", "hello-undo");
            MessageItem first = OperatorSends("vundo", "to recall");
            s.Page.CallFromPage("JSCSharp.undoMsg(callback,\"vundo\",\"" + first.msgid + "\")");
            // A recalled message is removed from the cache rather than marked, so the wait looks
            // for null.
            s.Ui.WaitFor(() => MessageCacheManager.GetMessageItem(first.msgid) == null, "recalled");
            Assert.Contains("\"code\":0", s.WaitScript("miconn.callfun('undoMessage',"));

            MessageItem second = OperatorSends("vundo", "to resend");
            // Setting state 3 straight into the cache means the wait for 4 below can only pass
            // after resendMsg has run.
            MessageCacheManager.UpdateMessageItem(second.msgid, new System.Collections.Generic.Dictionary<string, object> { { "state", 3 } });
            s.Page.CallFromPage("JSCSharp.resendMsg(\"vundo\",\"" + second.msgid + "\")");
            s.Ui.WaitFor(() => MessageCacheManager.GetMessageItem(second.msgid)?.state == 4, "resent");
            // Single checks that ServerFixture holds the text once, so the resend did not add a
            // second copy.
            Assert.Single(ServerFixture.Get("/visitor/messages?visitorid=vundo")["messages"].Where(m => (string)m["text"] == "to resend"));
        }
    }
}
