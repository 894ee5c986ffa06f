/*
 * Sends an operator's text to a visitor through the main page's JSCSharp bridge, checks that it
 * reaches ServerFixture, is cached with state 4 and is reported to the page, then checks the
 * typing flag. Dispose also clears the session and message caches and CurrentSelected, which are
 * static and would otherwise carry into later tests.
 */
using System.Linq;
using LandaTix.Code;
using LandaTix.Code.Enums;
using LandaTix.Code.Models.Message;
using LandaTix.Code.Models.Message.Chat;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace LandaTix.Tests
{
    /// <summary>
    /// The operator's side of a conversation: sending to a visitor through the server stand-in.
    /// </summary>
    [Collection("ui")]
    public class SendTests : System.IDisposable
    {
        private readonly Session s;

        public SendTests()
        {
            s = new Session();
        }

        public void Dispose()
        {
            s.Dispose();
            SessionCacheManager.Clear();
            MessageCacheManager.Clear();
            AppGlobal.CurrentSelected = string.Empty;
        }

        [Fact]
        public void SendText_ReachesTheVisitorAndUpdatesTheMessage()
        {
            // A visitor message first creates the session "vsend"; the test waits until it is
            // cached before sending.
            ServerFixture.Post("/visitor/send", new { visitorid = "vsend", name = "Bob", text = "hi" });
            s.Ui.WaitFor(() => SessionCacheManager.GetSessionItem("vsend") != null, "session");

            // What the page sends: a message whose content is a TextMessage.
            MessageItem msg = Conversation.BuildMessageItem(EnumMsgType.operatormsg, new TextMessage { visitorid = "vsend", sender = Config.OperatorID.ToString(), content = "Hello Bob" });
            s.Page.CallFromPage("JSCSharp.sendText(" + JsonConvert.SerializeObject(msg) + ")");

            s.Ui.WaitFor(() => ServerFixture.Get("/visitor/messages?visitorid=vsend")["messages"].Any(m => (string)m["text"] == "Hello Bob"), "visitor receives");
            // The cached copy, found by the message's msgid, must reach state 4, and the page is
            // told the same status.
            s.Ui.WaitFor(() => MessageCacheManager.GetMessageItem(msg.msgid)?.state == 4, "cached with its state");
            Assert.Contains("\"status\":4", s.WaitScript("miconn.callfun('updateMessageStatus',"));

            // The typing state goes out with the next poll.
            AppGlobal.CurrentSelected = "vsend";
            s.Page.CallFromPage("JSCSharp.changeInputState(1)");
            s.Ui.WaitFor(() => (bool)ServerFixture.Get("/visitor/messages?visitorid=vsend")["operatorinputting"], "operator inputting");
        }
    }
}
