using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using CefSharp.WinForms;
using LandaTix.Code;
using LandaTix.Forms;

namespace LandaTix.Tests
{
    /// <summary>
    /// The program as Main starts it: FMain, whose constructor shows the login window; the login
    /// is typed into the login page and the main page's init call follows.
    /// </summary>
    public sealed class Session : IDisposable
    {
        public readonly UiThread Ui = UiThread.Shared;
        private readonly ServerFixture server = new ServerFixture();
        public FMain Main;
        public ChromiumWebBrowser Page;

        static Session()
        {
            // No sound card here: ALSA's null sink (stubs/alsa) plays the program's sounds.
            Environment.SetEnvironmentVariable("ALSA_CONFIG_PATH", Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "..", "stubs", "alsa", "asound.conf")));
        }

        public Session(string name = "admin", string password = "123456", bool init = true)
        {
            // A program's exit (SessionEndTests) disposes the viewer singleton; the next program starts without it.
            FieldInfo viewer = typeof(FViewer).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static);
            if (((Form)viewer.GetValue(null))?.IsDisposed == true) viewer.SetValue(null, null);
            Ui.Run(() => Ui.Post(() => { var m = new FMain(); if (!m.SysShutDown) { m.Show(); Main = m; } }));
            LogIn(name, password);
            Ui.WaitFor(() => Main != null && Main.IsHandleCreated, "main window");
            Page = Ui.Run(() => Main.Controls.OfType<ChromiumWebBrowser>().Single());
            if (init)
            {
                Page.CallFromPage("JSCSharp.InitSystem({\"code\":0,\"chatset\":[],\"recentchatset\":[],\"maxcseqid\":0,\"maxjseqid\":0,\"maxnseqid\":0})");
                WaitScript("loadNoticeCount");
            }
        }

        /// <summary>
        /// Types the login into the login window that is open now.
        /// </summary>
        public void LogIn(string name, string password)
        {
            Ui.WaitFor(() => Application.OpenForms.OfType<FLogin>().Any(f => f.Visible), "login window");
            ChromiumWebBrowser login = Ui.Run(() => Application.OpenForms.OfType<FLogin>().Single(f => f.Visible).Controls.OfType<ChromiumWebBrowser>().Single());
            login.CallFromPage("ipc.login({\"accountid\":100100,\"name\":\"" + name + "\",\"password\":\"" + password + "\",\"status\":1})");
        }

        public string WaitScript(string part, string start = "")
        {
            string found = null;
            Ui.WaitFor(() => (found = Page.ScriptLog.LastOrDefault(s => s.StartsWith(start) && s.Contains(part))) != null, part + " in " + string.Join("\n", Page.ScriptLog));
            return found;
        }

        /// <summary>The operator picks the file in the open-file dialog (Mono's: its DialogForm's owner); the dialog's form.</summary>
        public Form PickFile(string file)
        {
            Form dlg = null;
            Ui.WaitFor(() => (dlg = Ui.Run(() => Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == "DialogForm" && f.Visible))) != null, "file dialog");
            Ui.Run(() =>
            {
                object fd = dlg.GetType().GetField("owner", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(dlg);
                ((ComboBox)typeof(FileDialog).GetField("fileNameComboBox", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(fd)).Text = file;
                ((Button)typeof(FileDialog).GetField("openSaveButton", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(fd)).PerformClick();
            });
            return dlg;
        }

        public T Field<T>(string name)
        {
            return Ui.Run(() => (T)typeof(FMain).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Main));
        }

        /// <summary>The settings window JSCSharp.MainLoad("FSettings") opens: its page.</summary>
        public ChromiumWebBrowser OpenSettings()
        {
            Page.CallFromPage("JSCSharp.MainLoad(\"FSettings\")");
            Ui.WaitFor(() => Ui.Run(() => Application.OpenForms.OfType<FSettings>().Any(f => f.Visible)), "settings window");
            return Ui.Run(() => Application.OpenForms.OfType<FSettings>().Single().Controls.OfType<ChromiumWebBrowser>().Single());
        }

        /// <summary>Set when the program has ended: Program.Main's step after the closed window gave no new one.</summary>
        public bool Ended;

        /// <summary>
        /// Once the main window has closed, the step Program.Main takes next (NextMain): a switch of
        /// accounts shows the login window again and the login opens the next Main.
        /// </summary>
        public void AfterClose()
        {
            FMain closed = Main;
            Ui.WaitFor(() => closed.IsDisposed, "main window closed");
            MethodInfo next = typeof(FMain).Assembly.GetType("LandaTix.Program").GetMethod("NextMain", BindingFlags.NonPublic | BindingFlags.Static);
            Ui.Post(() => { var m = (FMain)next.Invoke(null, new object[] { closed }); if (m.SysShutDown) Ended = true; else { m.Show(); Main = m; } });
        }

        public void Dispose()
        {
            // SystemStop stops the polling and timers and closes the window, as Exit does before it
            // ends the whole application.
            Ui.Run(() => { if (Main != null && !Main.IsDisposed) typeof(FMain).GetMethod("SystemStop", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(Main, null); });
            Ui.Run(() => { foreach (var f in Application.OpenForms.OfType<RemindWindow>().ToList()) f.Close(); });
            SessionCacheManager.Clear();
            MessageCacheManager.Clear();
            server.Dispose();
        }
    }
}
