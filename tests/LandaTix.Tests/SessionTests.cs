/*
 * Drives one logged-in operator's main window through xUnit facts. Each fact triggers something: a
 * page call, a tray menu click, a ServerFixture post, or a private handler invoked directly. It
 * then checks the script sent to the page, the static Config and cache managers, or the form
 * itself. SessionTests builds a fresh Session per fact in its field initialiser and disposes it in
 * Dispose, while static state such as Config and SessionCacheManager is shared across facts.
 * SessionEndTests create the Session inside each fact, since those facts end it themselves. Both
 * classes sit in the "ui" collection, so xUnit never runs them in parallel with each other.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using CefSharp.WinForms;
using LandaTix.Code;
using LandaTix.Code.Models;
using LandaTix.Forms;
using Newtonsoft.Json.Linq;
using Xunit;

namespace LandaTix.Tests
{
    /// <summary>
    /// One operator's session against the server stand-in: logged in, the main page initialised,
    /// the polling running.
    /// </summary>
    [Collection("ui")]
    public class SessionTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new instance per fact, so every fact gets its own Session from this
        /// initialiser.
        /// </summary>
        private readonly Session s = new Session();

        public void Dispose()
        {
            // Runs after every fact, ending that fact's Session before the next fact builds its
            // own.
            s.Dispose();
        }

        [Fact]
        public void LogIn_OpensTheMainWindowForTheOperator()
        {
            Assert.Equal("admin", Config.OperatorName);
            Assert.NotEmpty(Config.SID);
            Assert.Equal("http://127.0.0.1:8080", Config.ServerURL);
            // The title is the one the login's duplicate check looks for.
            Assert.Equal("小K客户端 (100100/admin)", s.Ui.Run(() => s.Main.Text));
        }

        [Fact]
        public void InitSystem_TellsThePageAndReadyReturnsTheLocalSettings()
        {
            s.WaitScript("miconn.callfun('initSystem',");
            s.Page.CallFromPage("JSCSharp.Ready(callback)");
            // The reply looks like callback("..."). Substring(9) drops "callback(" and TrimEnd the
            // closing parenthesis. Wrapping the rest in brackets lets JArray unescape the string
            // argument, whose text is then parsed as the settings object.
            JObject settings = JObject.Parse((string)JArray.Parse("[" + s.WaitScript("callback(").Substring(9).TrimEnd(')') + "]")[0]);
            Assert.Equal(14, (int)settings["fontsize"]);

            // The page gets the chats it was given, each once.
            s.Page.CallFromPage("JSCSharp.InitSystem({\"code\":0,\"chatset\":[\"vinit\",\"vinit\"],\"recentchatset\":[\"vrecent\"],\"maxcseqid\":0,\"maxjseqid\":0,\"maxnseqid\":0})");
            // The chatset names "vinit" twice, yet LoadClients must carry a one-element array. The
            // "LoadClients('" prefix and the trailing ');' characters are cut off before parsing.
            Assert.Single(JArray.Parse(s.WaitScript("LoadClients('[{").Substring("LoadClients('".Length).TrimEnd(';', ')', '\'')));
            Assert.Contains("vrecent", s.WaitScript("LoadRecentList('[{"));

            // A non-zero code makes the client ask the page for a message box instead of loading
            // chats.
            s.Page.CallFromPage("JSCSharp.InitSystem({\"code\":1})");
            s.WaitScript("miconn.callfun('messageBox',");
        }

        [Fact]
        public void CommonDataSync_HandsThePageFastRepliesAndDictionaries()
        {
            // The escaped quotes show that the fast replies reach the page as JSON inside a string
            // argument.
            Assert.Contains("success\\\":true", s.WaitScript("updateFastreply"));
            string dicts = s.WaitScript("updateDict");
            Assert.Contains("Phone", dicts);
            Assert.Contains("dct3s", dicts);
        }

        [Fact]
        public void VisitorMessage_ReachesTheCachesAndThePage()
        {
            ServerFixture.Post("/visitor/send", new { visitorid = "vmsg", name = "Alice", text = "你好" });
            s.WaitScript("\"visitorid\":\"vmsg\"");
            // The page script can arrive before the message is cached, so the cache is polled
            // until it holds the message.
            s.Ui.WaitFor(() => MessageCacheManager.GetMessageList(m => m.visitorid == "vmsg").Count > 0, "cached message");
            Assert.NotNull(SessionCacheManager.GetSessionItem("vmsg"));
        }

        [Fact]
        public void NoticeCounters_ComeFromTheServer()
        {
            Assert.Contains("\"untreatedleave\":1", s.WaitScript("untreatedleave"));
            Assert.Contains("\"untreatedwork\":2", s.WaitScript("untreatedwork"));
        }

        [Fact]
        public void StatusChange_IsSetAtTheServerAndShown()
        {
            // The tray asks the page, which answers through JSCSharp.changeStatus.
            s.Ui.Run(() => s.Field<ToolStripMenuItem>("tsmiBusy").PerformClick());
            // The tray click does not set the status itself; it asks the page, and only the page's
            // changeStatus reply below completes the change.
            s.WaitScript("wmcIntranet.Operator.SetStatus('busy')");
            s.Page.CallFromPage("JSCSharp.changeStatus(\"3\")");
            s.WaitScript("login(3)");
            Assert.Equal(3, Config.LoginStatus);
            // The busy tray icon is the red one (shown first, so that no unseen message makes it
            // flash).
            s.Ui.Run(() => s.Field<ToolStripMenuItem>("tsmiShowMain").PerformClick());
            // A pixel near the middle of the tray icon's bitmap, read on the UI thread; a strong
            // red and weak green component is taken as the red icon.
            var pixel = s.Ui.Run(() => s.Field<NotifyIcon>("notifyIconMain").Icon.ToBitmap().GetPixel(8, 8));
            Assert.True(pixel.R > 150 && pixel.G < 100, pixel.ToString());

            // A status the server refuses leaves it as it was.
            s.Page.CallFromPage("JSCSharp.changeStatus(\"9\")");
            // A refused status sends no script to wait for, so a fixed second is allowed for any
            // change before checking that none happened.
            System.Threading.Thread.Sleep(1000);
            Assert.Equal(3, Config.LoginStatus);

            s.Page.CallFromPage("JSCSharp.StatusChange(\"1\")");
            s.WaitScript("wmcIntranet.Operator.SetStatus('online')");
            s.Page.CallFromPage("JSCSharp.changeStatus(\"1\")");
            s.WaitScript("login(1)");
            Assert.Equal(1, Config.LoginStatus);
        }

        [Fact]
        public void WindowCommands_MaximiseAndCloseToTheTray()
        {
            // Xvfb has no window manager to minimise or maximise with; the page is told the new
            // window state all the same.
            s.Page.CallFromPage("JSCSharp.BusinessFilesChange(2)");
            s.WaitScript("miconn.callfun('businessFilesChange',");
            s.Page.CallFromPage("JSCSharp.BusinessFilesChange(3)");
            // Closing to the tray hides the form without disposing it, which is why the tray's
            // show item can bring it back.
            s.Ui.WaitFor(() => !s.Main.Visible && !s.Main.IsDisposed, "hidden to the tray");
            s.Ui.Run(() => s.Field<ToolStripMenuItem>("tsmiShowMain").PerformClick());
            s.Ui.WaitFor(() => s.Main.Visible, "shown again");
        }

        [Fact]
        public void TaskTimer_PrunesTimedOutSessions()
        {
            // Over 1000 cached conversations, those idle for more than 10 minutes go.
            for (int i = 0; i < 1001; i++)
                SessionCacheManager.AddSessionItem(new SessionItem { visitorid = "old" + i, lastaccesstime = DateTime.Now.AddDays(-1) });
            SessionCacheManager.AddSessionItem(new SessionItem { visitorid = "recent", lastaccesstime = DateTime.Now });
            SynchData.Ticks = DateTime.Now.Ticks;
            // timerTask_Tick is private, so it is invoked by reflection on the UI thread with a
            // null sender instead of waiting for its timer to fire.
            s.Ui.Run(() => typeof(FMain).GetMethod("timerTask_Tick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(s.Main, new object[] { null, EventArgs.Empty }));
            // "old1" stands for the idle items, which must be gone; "recent" was accessed just now
            // and must stay.
            Assert.Null(SessionCacheManager.GetSessionItem("old1"));
            Assert.NotNull(SessionCacheManager.GetSessionItem("recent"));
        }
    }

    /// <summary>
    /// Sessions that end: log out and log in again, exit, expiry at the server.
    /// </summary>
    [Collection("ui")]
    public class SessionEndTests
    {
        [Fact]
        public void TrayLogOut_AsksThePage_ItsSwitchLoginBringsTheLoginBack_ForTheNextOperator()
        {
            using (var s = new Session())
            {
                // Kept to tell the new main window apart from the one the logout closes.
                FMain first = s.Main;
                // Read before logging out, because after the next login Config.SID holds op2's
                // session.
                string sid = Config.SID;
                s.Ui.Run(() => s.Field<ToolStripMenuItem>("tsmiLogout").PerformClick());
                s.WaitScript("wmcIntranet.Account.Logout()");
                s.Page.CallFromPage("JSCSharp.switchLogin()");
                s.AfterClose();
                s.LogIn("op2", "op2pass");
                s.Ui.WaitFor(() => s.Main != first && s.Main.Visible && s.Main.Text.Contains("op2"), "main window for op2");
                Assert.Equal("op2", Config.OperatorName);
                // The old session is over at the server.
                Assert.Equal(1009, (int)ServerFixture.Post("/chat/chat.ashx?sid=" + sid, new { cseqid = 0 })["code"]);
            }
        }

        [Fact]
        public void SwitchLoginThenCloseLogin_Ends()
        {
            using (var s = new Session())
            {
                s.Page.CallFromPage("JSCSharp.switchLogin()");
                s.AfterClose();
                s.Ui.WaitFor(() => Application.OpenForms.OfType<FLogin>().Any(f => f.Visible), "login window");
                // The visible login form's single browser runs ipc.close(); with no main window
                // left, the program must end.
                s.Ui.Run(() => Application.OpenForms.OfType<FLogin>().Single(f => f.Visible).Controls.OfType<ChromiumWebBrowser>().Single()).CallFromPage("ipc.close()");
                s.Ui.WaitFor(() => s.Ended, "program ended");
            }
        }

        [Fact]
        public void ServerExpiry_EndsTheSession()
        {
            using (var s = new Session())
            {
                ServerFixture.Post("/admin/expire", new { sid = Config.SID });
                // Either outcome counts as ended: the main form disposed, or its SysShutDown flag
                // set.
                s.Ui.WaitFor(() => s.Main.IsDisposed || s.Main.SysShutDown, "session ended");
            }
        }
    }
}
