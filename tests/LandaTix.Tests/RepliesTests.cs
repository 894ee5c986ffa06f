/*
 * Checks quick replies, the personal auto-reply and favorites through the JSCSharp bridge. Answers
 * are read with Session.WaitScript, and what a visitor received is read from the server's visitor
 * endpoints. The quick-reply tests first wait for the updateFastreply script, so the synced reply
 * cache is filled before any search or send. Sending needs an open session, so a visitor message
 * is posted first and the test waits until SessionCacheManager holds that visitor's session item.
 */
using System;
using System.Linq;
using LandaTix.Code;
using LandaTix.Forms;
using Newtonsoft.Json.Linq;
using Xunit;

namespace LandaTix.Tests
{
    /// <summary>
    /// Replies and content library: quick replies, personal auto-reply, favorites.
    /// </summary>
    [Collection("ui")]
    public class RepliesTests : IDisposable
    {
        private readonly Session s = new Session();

        public void Dispose()
        {
            s.Dispose();
        }

        [Fact]
        public void FastReplies_SearchedChangedSentAndViewed()
        {
            s.WaitScript("updateFastreply");
            // SocketProxy answers the search from the cache the sync filled.
            s.Page.CallFromPage("JSCSharp.searchFastreply(callback,\"THANKS\")");
            // The search for THANKS finds "Thanks for waiting.", so the match ignores case.
            Assert.Contains("Thanks for waiting.", s.WaitScript("callback("));
            // FastReplyChange with "Bye" sends the page only the matching replies: Goodbye is
            // present and One moment is not.
            s.Page.CallFromPage("JSCSharp.FastReplyChange(\"Bye\")");
            string change = s.WaitScript("miconn.callfun('fastReplyChange',");
            Assert.Contains("Goodbye", change);
            Assert.DoesNotContain("One moment", change);

            ServerFixture.Post("/visitor/send", new { visitorid = "vfr", name = "Ann", text = "hi" });
            s.Ui.WaitFor(() => SessionCacheManager.GetSessionItem("vfr") != null, "session");
            // JSMain.FastSendFaces's fastSend: the text on /message/send_txt, the picture on /message/send_image, to acceptid.
            s.Page.CallFromPage("JSCSharp.fastreplySend(\"vfr\",\"5\")");
            // Reply 5 reaches the visitor as contenttype 0 with its text as content. Reply 6
            // arrives as contenttype 1 addressed to the visitor.
            Assert.Equal("Thanks for waiting.", (string)Sent("vfr", 0)["content"]);
            s.Page.CallFromPage("JSCSharp.fastreplySend(\"vfr\",\"6\")");
            Assert.Equal("vfr", (string)Sent("vfr", 1)["acceptid"]);
            // The leave-message page's calls: the list, and a use of a reply, answered by the server.
            s.Page.CallFromPage("JSCSharp.leaveLoadFastReply(callback)");
            // The leave-message list includes the Goodbye reply, and using reply 5 answers with
            // its use count at 1.
            Assert.Contains("Goodbye", s.WaitScript("groups", "callback("));
            s.Page.CallFromPage("JSCSharp.leaveFastreplySend(callback,\"{\\\"id\\\":5}\")");
            s.WaitScript("\\\"usecount\\\": 1", "callback(");

            s.Page.CallFromPage("JSCSharp.fastreplyView(\"6\")");
            // Viewing reply 6 opens the viewer with one picture item. The viewer is closed on the
            // UI thread so it does not stay open after the test.
            Assert.Equal("http://127.0.0.1:8080/files/map.png", s.Ui.Run(() => FViewer.Instance.ViewerData.items.Single().url));
            s.Ui.Run(() => FViewer.Instance.Close());
        }

        private JToken Sent(string vid, int contenttype)
        {
            JToken m = null;
            // Polls the visitor's messages for the first one with the given content type and
            // returns its content object; when several messages share a type, only the first is
            // seen.
            s.Ui.WaitFor(() => (m = ServerFixture.Get("/visitor/messages?visitorid=" + vid)["messages"].FirstOrDefault(x => (int)x["contenttype"] == contenttype)) != null, "visitor receives " + contenttype);
            return m["content"];
        }

        [Fact]
        public void FastReplies_FileLinkVoiceAndCardReachTheVisitorOfAChannel()
        {
            s.WaitScript("updateFastreply");
            ServerFixture.Post("/visitor/send", new { visitorid = "vfk", name = "Ann", text = "hi", source = 1 });
            s.Ui.WaitFor(() => SessionCacheManager.GetSessionItem("vfk") != null, "session");
            // Replies 7 to 10 are sent one after another to a visitor with source 1. Each is then
            // found by its type: 2 carries the file name, 6 the link title, 4 a duration of 3, and
            // 8 the card's AppName.
            foreach (string id in new[] { "7", "8", "9", "10" }) s.Page.CallFromPage("JSCSharp.fastreplySend(\"vfk\",\"" + id + "\")");
            Assert.Equal("terms.pdf", (string)Sent("vfk", 2)["filename"]);
            Assert.Equal("Spring sale", (string)Sent("vfk", 6)["z1title"]);
            Assert.Equal(3, (int)Sent("vfk", 4)["duration"]);
            Assert.Equal("Shop", (string)Sent("vfk", 8)["AppName"]);
        }

        [Fact]
        public void PersonalAutoReply_BouncesThroughTheMainPage()
        {
            // The call is passed on to the main page as the same loadPersonalAutoReply() script.
            s.Page.CallFromPage("JSCSharp.loadPersonalAutoReply()");
            s.WaitScript("loadPersonalAutoReply()");
            // The JSON and the operator id become single-quoted string arguments of
            // updatePersonalAutoReply, and the callback then receives null.
            s.Page.CallFromPage("JSCSharp.updatePersonalAutoReplyWithCallback(callback,\"{\\\"text\\\":\\\"away\\\"}\",\"op1\")");
            s.WaitScript("updatePersonalAutoReply('{\"text\":\"away\"}','op1')");
            s.WaitScript("callback(null)");
            // A quote in the reply stays inside the script's string.
            s.Page.CallFromPage("JSCSharp.updatePersonalAutoReplyWithCallback(callback,\"{\\\"text\\\":\\\"I'm away\\\"}\",\"op1\")");
            s.WaitScript("updatePersonalAutoReply('{\"text\":\"I\\'m away\"}','op1')");
        }

        [Fact]
        public void Favorites_ListedTakenAndRefused()
        {
            // The list of changed favorites holds Price list but neither Opening hours nor op2's
            // note.
            s.Page.CallFromPage("JSCSharp.getUpdateFavorites(0,20,callback)");
            string changed = s.WaitScript("callback(");
            Assert.Contains("Price list", changed);
            Assert.DoesNotContain("Opening hours", changed);
            Assert.DoesNotContain("op2 note", changed);

            s.Page.CallFromPage("JSCSharp.updateFavorites(1,0,callback)");
            // Taking favorite 1 answers with its id as text and code 0. Favorite 3 answers with an
            // empty id and 1001.
            s.WaitScript("callback(\"1\",0)");
            // op2's favorite is not this operator's: refused, and said so.
            s.Page.CallFromPage("JSCSharp.updateFavorites(3,0,callback)");
            s.WaitScript("callback(\"\",1001)");

            // AddFavorite answers with code 0 and a list that holds both Price list and Opening
            // hours.
            s.Page.CallFromPage("JSCSharp.AddFavorite(callback)");
            Assert.Contains("Price list", s.WaitScript("Opening hours", "callback(\"{\\\"code\\\":0,"));
        }
    }
}
