/*
 * Drives the client's media sends end to end: each test opens a visitor session by posting a
 * message through ServerFixture, has the page call a JSCSharp send method with local files, then
 * polls both the server's list of what the visitor received and the scripts the client pushed back
 * to the page. The Session and the static SessionCacheManager and MessageCacheManager are shared
 * across the steps, and Dispose clears both caches after the session closes. The contenttype
 * checked tells the kind of send: 1 image, 2 file, 5 video, 4 voice, 6 link, 8 app card.
 */
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Forms;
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
    /// Images, files, videos, voices, links and app cards: uploaded (multipart) to the server
    /// stand-in, sent to the visitor, the state back to the page.
    /// </summary>
    [Collection("ui")]
    public class MediaSendTests : System.IDisposable
    {
        private readonly Session s;

        public MediaSendTests()
        {
            s = new Session();
        }

        public void Dispose()
        {
            s.Dispose();
            // The caches are static, so without clearing them a visitor id from one test would
            // already have a session and messages in the next.
            SessionCacheManager.Clear();
            MessageCacheManager.Clear();
        }

        private string Visitor(string vid)
        {
            // Posting as the visitor makes the server deliver a message to the client, and the
            // wait holds the test until the client has a session for vid, so no send is made
            // before it exists.
            ServerFixture.Post("/visitor/send", new { visitorid = vid, name = "Ann", text = "hi" });
            s.Ui.WaitFor(() => SessionCacheManager.GetSessionItem(vid) != null, "session");
            return vid;
        }

        private JToken Received(string vid, int contenttype)
        {
            JToken m = null;
            // Polls the server's messages for this visitor until one of the given contenttype
            // arrives; the assignment inside the predicate keeps the match so it can be returned.
            // Only the first message of that type is taken, which is why each test uses its own
            // visitor id.
            s.Ui.WaitFor(() => (m = ServerFixture.Get("/visitor/messages?visitorid=" + vid)["messages"].FirstOrDefault(x => (int)x["contenttype"] == contenttype)) != null, "visitor receives " + contenttype);
            return m;
        }

        private static string TempFile(string ext, int size)
        {
            string file = Path.Combine(Path.GetTempPath(), System.Guid.NewGuid().ToString("N") + ext);
            // The content is all zero bytes; the tests check only the length the visitor receives,
            // e.g. 300 for TempFile(".txt", 300).
            File.WriteAllBytes(file, new byte[size]);
            return file;
        }

        [Fact]
        public void SendPhoto_UploadsAndSendsTheImage()
        {
            string vid = Visitor("vimg");
            string file = Path.Combine(Path.GetTempPath(), System.Guid.NewGuid().ToString("N") + ".png");
            // A real 20×10 PNG is written because the hosted copy is later compared byte for byte
            // and must be served as image/png.
            using (var bmp = new Bitmap(20, 10)) bmp.Save(file);
            s.Page.CallFromPage("JSCSharp.sendPhoto(" + JsonConvert.SerializeObject(new { visitorid = vid, files = new[] { file } }) + ")");

            string url = (string)Received(vid, 1)["content"]["url"];
            Assert.StartsWith("http://127.0.0.1:8080/files/", url);
            // The same status 4 that marks a message cached as sent in the link and card test.
            Assert.Contains("\"status\":4", s.WaitScript("miconn.callfun('upload_success',"));
            // An image message whose picture is already hosted: the page hears its state through a call.
            s.Page.CallFromPage("JSCSharp.UploadImageMessage(" + JsonConvert.SerializeObject(JsonConvert.SerializeObject(new { msgid = "mi", clientmsgid = "ci", visitorid = vid, msgtype = 3, contenttype = 1, content = JsonConvert.SerializeObject(new { url }) })) + ")");
            // The message is serialized twice because the page passes it as a JSON string, and its
            // content is a JSON string again; the reply echoes clientmsgid as tempid, and either
            // state 3 or 4 is accepted.
            Assert.Matches("^receiveUploadImage\\(\\{\"msgid\":\"mi\",\"tempid\":\"ci\",\"state\":[34]\\}\\);$", s.WaitScript("receiveUploadImage"));
            using (var web = new System.Net.WebClient())
            {
                // The hosted file must be the uploaded bytes unchanged, and an id that was never
                // uploaded must give 404.
                Assert.Equal(File.ReadAllBytes(file), web.DownloadData(url));
                Assert.Equal("image/png", web.ResponseHeaders["Content-Type"]);
                var missing = Assert.Throws<System.Net.WebException>(() => web.DownloadData("http://127.0.0.1:8080/files/nosuchid.png"));
                Assert.Equal(System.Net.HttpStatusCode.NotFound, ((System.Net.HttpWebResponse)missing.Response).StatusCode);
            }
        }

        [Fact]
        public void SendFile_SendsAFileAndAVideo()
        {
            string vid = Visitor("vfile");
            s.Page.CallFromPage("JSCSharp.sendFile(" + JsonConvert.SerializeObject(new { visitorid = vid, files = new[] { TempFile(".txt", 300) } }) + ")");
            // A .txt goes out as contenttype 2 and an .mp4 as contenttype 5, and each tells the
            // page through a different script.
            Assert.Equal(300, (int)Received(vid, 2)["content"]["length"]);
            Assert.Contains("\"status\":4", s.WaitScript("fnUpdateLocalMsg("));

            s.Page.CallFromPage("JSCSharp.sendFile(" + JsonConvert.SerializeObject(new { visitorid = vid, files = new[] { TempFile(".mp4", 500) } }) + ")");
            Assert.Equal(500, (int)Received(vid, 5)["content"]["length"]);
            Assert.Contains("\"status\":4", s.WaitScript("MC.session.sendImageMsgSuccess("));
        }

        [Fact]
        public void SendVoice_UploadsAndSendsTheClip()
        {
            string vid = Visitor("vvoice");
            // Voice files are objects carrying the playlength the visitor receives, not bare
            // paths.
            s.Page.CallFromPage("JSCSharp.sendVoice(" + JsonConvert.SerializeObject(new { visitorid = vid, files = new[] { new { path = TempFile(".amr", 400), playlength = 3 } } }) + ")");

            Assert.Equal(3, (int)Received(vid, 4)["content"]["playlength"]);
            s.WaitScript("miconn.callfun('sendMyVoice',");
            // The stopVoice script carries its JSON as an escaped string, hence the backslashes
            // around the capitalised Status.
            Assert.Contains("\\\"Status\\\":4", s.WaitScript("stopVoice("));
        }

        [Fact]
        public void SendMsg_SendsALinkAndAnAppCard()
        {
            string vid = Visitor("vlink");
            // BuildMessageItem gives each message the msgid later looked up in
            // MessageCacheManager; both are sent before either is awaited.
            MessageItem link = Conversation.BuildMessageItem(EnumMsgType.operatormsg, new ImgTxtLinkMessage { contenttype = 6, visitorid = vid, linkurl = "http://example.com/a", title = "A" });
            MessageItem card = Conversation.BuildMessageItem(EnumMsgType.operatormsg, new AppCardMessage { contenttype = 8, visitorid = vid, title = "Card", pagepath = "pages/index" });
            s.Page.CallFromPage("JSCSharp.sendMsg(" + JsonConvert.SerializeObject(link) + ")");
            s.Page.CallFromPage("JSCSharp.sendMsg(" + JsonConvert.SerializeObject(card) + ")");

            Assert.Equal("http://example.com/a", (string)Received(vid, 6)["content"]["linkurl"]);
            // The card's pagepath reaches the visitor as content.url.
            Assert.Equal("pages/index", (string)Received(vid, 8)["content"]["url"]);
            // The null-conditional keeps the wait polling while either message is not yet cached.
            s.Ui.WaitFor(() => MessageCacheManager.GetMessageItem(card.msgid)?.state == 4 && MessageCacheManager.GetMessageItem(link.msgid)?.state == 4, "cached as sent");
        }

        [Fact]
        public void ShowSingleFileDialog_AFileOverTheLimitIsRefusedWithATip()
        {
            string vid = Visitor("vbig");
            // One byte over Config.Send_File_Size_Max, the smallest size that must be refused.
            string file = TempFile(".txt", (int)Config.Send_File_Size_Max + 1);
            // Run on a worker task because the call stays inside the open-file dialog until it is
            // answered; the session argument is a JSON string inside a JSON string.
            Task call = Task.Run(() => s.Page.CallFromPage("JSCSharp.showSingleFileDialog(" + JsonConvert.SerializeObject(JsonConvert.SerializeObject(new { sessionID = vid })) + ",0)"));

            // The operator picks the file in the open-file dialog (Mono's: its DialogForm's owner).
            Form dlg = null;
            s.Ui.WaitFor(() => (dlg = s.Ui.Run(() => Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == "DialogForm" && f.Visible))) != null, "file dialog");
            s.Ui.Run(() =>
            {
                // The file name is typed and the open button clicked through FileDialog's private
                // fields, reached by reflection, so this depends on those field names.
                object fd = dlg.GetType().GetField("owner", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(dlg);
                ((ComboBox)typeof(FileDialog).GetField("fileNameComboBox", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(fd)).Text = file;
                ((Button)typeof(FileDialog).GetField("openSaveButton", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(fd)).PerformClick();
            });
            // Waits up to ten seconds for the call to return; the outcome is judged by the tip and
            // by the visitor's messages below.
            call.Wait(10000);

            Assert.Contains("App.showTip('文件大小超过限制')", s.WaitScript("App.showTip("));
            // No file message may have reached the visitor.
            Assert.DoesNotContain(ServerFixture.Get("/visitor/messages?visitorid=" + vid)["messages"], m => (int)m["contenttype"] == 2);
        }
    }
}
