using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using LandaTix.Code;
using Xunit;

namespace LandaTix.Tests
{
    /// <summary>
    /// The settings paths of favorites and skins, the operators' statuses, the
    /// phone check's callback, the main browser's context menu and request headers, and the reply
    /// codes of the enterprise member and the passthrough, against the server stand-in.
    /// </summary>
    [Collection("ui")]
    public class BrowserTests : IDisposable
    {
        private readonly Session s = new Session();

        public void Dispose()
        {
            s.Dispose();
        }

        /// <summary>The page's call, then the last script that contains wait (and starts with start).</summary>
        private string Call(string call, string wait, string start = "")
        {
            s.Page.CallFromPage("JSCSharp." + call);
            return s.WaitScript(wait, start);
        }

        [Fact]
        public void Favorites_SkinThemes_AndAllStatus_ReachTheServer()
        {
            Assert.EndsWith(",0)", Call("Favorites(\"{\\\"url\\\":\\\"/files/s1.gif\\\"}\",callback)", "s1.gif"));
            Call("getUpdateFavorites(0,20,callback)", "s1.gif", "callback(\"{\\\"code\\\":0");
            Call("DownloadSkinThemes(\"1,2\",callback)", "callback(\"1,2\",0)");
            Call("DownloadSkinThemes(\"9\",callback)", "callback(\"9\",1001)");
            // Its reply keys (Setting.String55595/55596) are hidden strings: the page hears what the empty key holds.
            Call("apiGetAllStatus(1,\"{}\",callback)", "callback(\"null\")");
        }

        [Fact]
        public void CheckPhoneExist_AnswersThroughTheCallback()
        {
            Assert.Contains("\\\"exist\\\":false", Call("CheckPhoneExist(\"{\\\"phone\\\":\\\"13900000009\\\"}\",callback)", "callback(\"13900000009\","));
        }

        [Fact]
        public void RightClick_ShowsTheMenuHandlersItems_AndCopies()
        {
            RichTextBox log = s.Ui.Run(() => s.Page.Controls.OfType<RichTextBox>().Single());
            ContextMenuStrip menu = log.ContextMenuStrip;
            // Nothing selected in the read-only log: no item, no menu.
            s.Ui.Run(() => { log.Select(0, 0); menu.Show(log, new Point(5, 5)); });
            Assert.False(s.Ui.Run(() => menu.Visible));
            string selected = s.Ui.Run(() => { log.Select(0, 3); menu.Show(log, new Point(5, 5)); return log.SelectedText; });
            Assert.Equal(new[] { "复制" }, s.Ui.Run(() => menu.Items.Cast<ToolStripItem>().Select(i => i.Text).ToArray()));
            s.Ui.Run(() => menu.Items[0].PerformClick());
            Assert.Equal(selected, s.Ui.Run(() => Clipboard.GetText()));
        }

        [Fact]
        public void RequestHandler_AddsTheHeadersUnderServer_AndCancelsARelativeAddress()
        {
            RichTextBox log = s.Ui.Run(() => s.Page.Controls.OfType<RichTextBox>().Single());
            string page = Config.ServerURL + "/Server/page.html";
            s.Page.Load(page);
            string line = "GET " + page + "  ChatterID: 100100  Sid: " + Config.SID + "  OperatorID: " + Config.OperatorID;
            s.Ui.WaitFor(() => s.Ui.Run(() => log.Text).Contains(line), line);
            Assert.DoesNotContain("ChatterID", s.Ui.Run(() => log.Lines.First(l => l.StartsWith("GET "))));
            s.Page.Load("page.html");
            s.Ui.WaitFor(() => s.Ui.Run(() => log.Text).Contains("cancelled page.html"), "cancelled");
            Assert.Equal(page, s.Page.Address);
        }

        [Fact]
        public void SecondEnterpriseMemberOfTheSameName_AndAPassthroughWithoutKey_AreRefused()
        {
            Call("createEnterpriseMember(\"{\\\"name\\\":\\\"Carol\\\"}\",callback)", "Carol");
            Call("createEnterpriseMember(\"{\\\"name\\\":\\\"Carol\\\"}\",callback)", "ShowMsg(9902,");
            Call("HttpRequestToServer(\"{}\",callback)", "showMessage(");
        }
    }
}
