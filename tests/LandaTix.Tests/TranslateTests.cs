/*
 * Drives translation calls through the main page's JSCSharp bridge, then checks the scripts the
 * app sends back, the message and session caches, and the video-window script. The constructor
 * gives each test a fresh Session. Dispose closes it and clears AppGlobal.CurrentSelected, so the
 * next test in the "ui" collection starts with no chat selected. VisitorWrites posts a visitor
 * message to the server and blocks until the message cache holds it, so later calls can use its
 * msgid.
 */
using System.Linq;
using LandaTix.Code;
using LandaTix.Code.Models.Message;
using Xunit;

namespace LandaTix.Tests
{
    /// <summary>
    /// Translation (JSMain.MessageCrmHistory.cs, JSMain.VideoTranslate.cs, JSMain.TranslateChatTop.cs, Translate) against the translation
    /// stand-in of the server stand-in, the pin of JSMain.TranslateChatTop.cs and the video-call window of JSMain.VideoTranslate.cs.
    /// </summary>
    [Collection("ui")]
    public class TranslateTests : System.IDisposable
    {
        private readonly Session s;

        public TranslateTests()
        {
            s = new Session();
        }

        public void Dispose()
        {
            s.Dispose();
            AppGlobal.CurrentSelected = string.Empty;
        }

        /// <summary>
        /// The wait filters on the text because the post reaches the cache asynchronously. The
        /// final Single throws if the visitor id holds more than one message, so each test uses its
        /// own visitor id.
        /// </summary>
        private MessageItem VisitorWrites(string visitorid, string text)
        {
            ServerFixture.Post("/visitor/send", new { visitorid, name = "Visitor " + visitorid, text });
            s.Ui.WaitFor(() => MessageCacheManager.GetMessageList(m => m.visitorid == visitorid && m.content.Contains(text)).Count > 0, "message of " + visitorid);
            return MessageCacheManager.GetMessageList(m => m.visitorid == visitorid).Single();
        }

        [Fact]
        public void PageTranslationsComeFromTheService()
        {
            MessageItem msg = VisitorWrites("vtr", "你好");
            s.Page.CallFromPage("JSCSharp.translateText(callback,{\"context\":\"good morning\"})");
            // The expected reply wraps the service's text, prefixed [zh], in a call to the
            // callback name that the page passed in.
            Assert.Equal("callback(\"[zh] good morning\")", s.WaitScript("good morning"));
            s.Page.CallFromPage("JSCSharp.TextTranslate({\"value\":\"thanks\",\"fromType\":\"en\",\"translateType\":\"ja\"},callback)");
            // The reply is JSON serialized into a script string, so its quotes arrive escaped.
            Assert.Contains("\\\"resulttext\\\":\\\"[jp] thanks\\\"", s.WaitScript("thanks"));
            s.Page.CallFromPage("JSCSharp.TranslateMessage({\"visitorId\":\"vtr\",\"content\":\"你好\",\"msgId\":\"" + msg.msgid + "\"},callback)");
            // TranslateMessage must answer the page with translateState 1 and also store the
            // translation on the cached message. translateMsg then reads that translation back by
            // msgid.
            Assert.Contains("\\\"translateText\\\":\\\"[zh] 你好\\\",\\\"translateState\\\":1", s.WaitScript("translateState"));
            Assert.Equal("[zh] 你好", MessageCacheManager.GetMessageItem(msg.msgid).translate);
            s.Page.CallFromPage("JSCSharp.translateMsg(callback,{\"key\":\"" + msg.msgid + "\"})");
            Assert.Contains("\\\"translateText\\\":\\\"[zh] 你好\\\"", s.WaitScript("\\\"key\\\":\\\"" + msg.msgid));
        }

        [Fact]
        public void AutoTranslateQueuesVisitorMessages()
        {
            // Turning AutoTranslate on with target en before the visitor writes is what gets the
            // incoming message translated without any page call. The wait allows for that work
            // finishing later.
            s.Page.CallFromPage("JSCSharp.updatePersonalSettings({\"AutoTranslate\":\"1\",\"TranslateLanguage\":\"en\"})");
            MessageItem msg = VisitorWrites("vauto", "早上好");
            s.Ui.WaitFor(() => MessageCacheManager.GetMessageItem(msg.msgid).translate == "[en] 早上好", "auto translation");
        }

        [Fact]
        public void ChatTopTogglesThePin()
        {
            VisitorWrites("vpin", "hello-pin");
            s.Page.CallFromPage("JSCSharp.ChatTop(\"vpin\",callback)");
            // ChatTop is a toggle: the first call sets istop to a nonzero value, which the
            // callback must echo, and a second call on the same visitor resets it to 0.
            s.Ui.WaitFor(() => SessionCacheManager.GetSessionItem("vpin").istop != 0, "pinned");
            Assert.Contains("\\\"istop\\\":" + SessionCacheManager.GetSessionItem("vpin").istop, s.WaitScript("\\\"visitorid\\\":\\\"vpin\\\"", "callback("));
            s.Page.CallFromPage("JSCSharp.ChatTop(\"vpin\",callback)");
            s.Ui.WaitFor(() => SessionCacheManager.GetSessionItem("vpin").istop == 0, "unpinned");
        }

        [Fact]
        public void ShowVideoWindowTellsThePage()
        {
            s.Page.CallFromPage("JSCSharp.Show_VideoWindow({\"visitorid\":\"vvid\",\"state\":1},callback)");
            // Only the start is compared: the script carries the visitor id and the state as
            // quoted strings, followed by further arguments.
            Assert.StartsWith("VSMain.Show_VideoWindow('vvid','1',", s.WaitScript("VSMain.Show_VideoWindow("));
        }
    }
}
