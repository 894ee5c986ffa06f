/*
 * Exercises the settings page's bridge calls in an FSettings window opened for each test. Answers
 * are read from the browser's script log, not from return values. Call turns the JSON argument
 * into a JavaScript string literal and appends any further arguments as raw script. Wait polls the
 * log until a line containing the expected fragment appears and returns the latest such line.
 * Dispose closes every open FSettings on the UI thread before releasing the session, so the next
 * test never starts with a leftover window.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using CefSharp.WinForms;
using LandaTix.Code;
using LandaTix.Forms;
using Newtonsoft.Json;
using Xunit;

namespace LandaTix.Tests
{
    /// <summary>
    /// The settings window's preferences: the settings page's calls on
    /// JSInterface in the window JSCSharp.MainLoad("FSettings") opens, against the server stand-in.
    /// </summary>
    [Collection("ui")]
    public class PrefsTests : IDisposable
    {
        private readonly Session s = new Session();
        private readonly ChromiumWebBrowser page;

        public PrefsTests()
        {
            // The window is opened in the constructor, so each test's calls go to a fresh settings
            // page.
            page = s.OpenSettings();
        }

        public void Dispose()
        {
            // ToList copies the open forms first, because closing a form removes it from
            // Application.OpenForms during the loop.
            s.Ui.Run(() => { foreach (FSettings f in Application.OpenForms.OfType<FSettings>().ToList()) f.Close(); });
            s.Dispose();
        }

        private string Wait(string part)
        {
            string found = null;
            // The most recent matching line is taken. On timeout the failure message lists the
            // whole log so the missing answer can be traced.
            s.Ui.WaitFor(() => (found = page.ScriptLog.LastOrDefault(x => x.Contains(part))) != null, part + " in " + string.Join("\n", page.ScriptLog));
            return found;
        }

        /// <summary>A page call whose first argument is this JSON text.</summary>
        private void Call(string method, string json, string rest = "")
        {
            // rest is inserted as written, so a callback name must carry its own quotes (as in
            // ,"n1"), while a bare identifier such as callback is passed as a script function.
            page.CallFromPage("JSInterface." + method + "(" + JsonConvert.SerializeObject(json) + rest + ")");
        }

        [Fact]
        public void Notifications_SavedByNameReadBack_DoNotDisturbChecked_SoundGoesToTheLocalSettings()
        {
            // An empty setting name is refused with an error message instead of being saved. A
            // named setting is echoed back and can then be read by name.
            Call("SetNotifySetting", "{\"type\":1,\"setting\":\"\",\"content\":\"x\"}", ",\"n0\"");
            Wait("('操作失败，请稍后重试。')");
            Call("SetNotifySetting", "{\"type\":1,\"setting\":\"newmsg\",\"content\":\"popup\"}", ",\"n1\"");
            Assert.Contains("newmsg", Wait("n1('"));
            Call("GetNotifySetting", "{\"setting\":\"newmsg\"}", ",\"n2\"");
            Assert.Contains("popup", Wait("n2('"));

            // A start of 25:00 with no end is refused with an alert. A full 22:00 to 08:00 window
            // is saved, and its end time is echoed back.
            Call("SaveMsgNoDisturb", "{\"enable\":1,\"start\":\"25:00\"}", ",\"d1\"");
            Wait("alert('操作失败");
            Call("SaveMsgNoDisturb", "{\"enable\":1,\"start\":\"22:00\",\"end\":\"08:00\"}", ",\"d2\"");
            Assert.Contains("\"end\":\"08:00\"", Wait("d2("));

            // The sound path is stored in the local settings under the method name, here
            // Remind_NewMsg. The test waits for it because the save happens after the call
            // returns.
            Call("SaveSystemAudioSetting", "{\"Method\":\"Remind_NewMsg\",\"data\":\"/tmp/ding.wav\"}", ",callback");
            s.Ui.WaitFor(() => Config.GetLocalSettingValue("Remind_NewMsg") == "/tmp/ding.wav", "sound in the local settings");
        }

        [Fact]
        public void Hotkeys_SavedAsTheMainWindowReadsThem_AndReadBack_AWrongFormIsRefused()
        {
            // A hotkey written as text, such as Ctrl+A, is refused with a msg reply. The accepted
            // form is two numbers joined by a bar, as in 3|65.
            Call("saveKeyEvents", "{\"HotKeyScreenShot\":\"Ctrl+A\"}", ",\"k0\"");
            Wait("('{ \"msg\":\"");
            Call("saveKeyEvents", "{\"HotKeyScreenShot\":\"3|65\"}", ",\"k1\"");
            Assert.Contains("3|65", Wait("k1('"));
            Call("SaveScreenShotSetting", "{\"HotKeyScreenShot\":\"6|83\"}", ",\"k2\"");
            Wait("k2(");
            // The answer line has the form callback(...). Substring(9) drops "callback(" and
            // TrimEnd removes the closing parenthesis. The rest is parsed as a JSON array whose
            // first item is the settings JSON text.
            page.CallFromPage("JSInterface.GetUserSetting(\"{}\",callback)");
            string saved = (string)JsonConvert.DeserializeObject<object[]>("[" + Wait("callback(").Substring(9).TrimEnd(')') + "]")[0];
            string[] keys = ((string)Newtonsoft.Json.Linq.JObject.Parse(saved)["HotKeyScreenShot"]).Split('|');
            // The later SaveScreenShotSetting wins: the stored value is 6|83, not 3|65.
            Assert.Equal(new[] { 6, 83 }, keys.Select(int.Parse));
        }

        [Fact]
        public void Appearance_ColourSchemes_AndAnUploadedChatBackgroundIsListed()
        {
            // A page of size 2 still reports the full total of 3 schemes. An unknown id such as 9
            // raises the page's alert instead of a detail answer.
            Call("LoadColorScheme", "{\"page\":1,\"size\":2}", ",\"cs\"");
            Assert.Contains("\"total\":3,\"page\":1,\"size\":2", Wait("cs({"));
            Call("LoadColorSchemeDetail", "{\"id\":2}", ",\"cd\"");
            Assert.Contains("清新绿", Wait("cd({"));
            Call("LoadColorSchemeDetail", "{\"id\":9}", ",\"cd\"");
            Wait("MI.UI.ShowAlert(");

            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".mp4");
            File.WriteAllBytes(file, new byte[] { 1, 2, 3, 4 });
            // The call is posted rather than run, so the UI thread stays free to show the file
            // dialog that PickFile answers.
            s.Ui.Post(() => page.CallFromPage("JSInterface.SelectChangeBgImage(\"\",false,\"bg\")"));
            s.PickFile(file);
            // Substring(15) removes the "bg" prefix and the CALLBACK_OPEN marker (2 + 13
            // characters). What remains is a JSON string holding the uploaded file's address, and
            // downloading it must return the four bytes written.
            string url = JsonConvert.DeserializeObject<string>(Wait("bgCALLBACK_OPEN").Substring(15).Replace("CALLBACK_CLOSE", ""));
            Assert.Equal(File.ReadAllBytes(file), new System.Net.WebClient().DownloadData(url));
            Call("GetDiy_Bgs", "{\"page\":1,\"size\":10}", ",\"bgs\"");
            Assert.Contains(url, Wait("bgs({"));
        }

        [Fact]
        public void Network_CheckConnectStatus_AnswersFromTheServer()
        {
            page.CallFromPage("JSInterface.CheckConnectStatus(\"{}\",callback)");
            // The connection state comes from the server, and the callback line contains
            // "connected".
            Assert.Contains("callback(", Wait("connected"));
        }

        [Fact]
        public void Version_CheckUpdateOsInfoAndClauses()
        {
            // Version 2.1.0 is reported as current, while 1.0.0 makes the page show the update
            // button. BeginUpdate finds no package for 9.9.9 and calls back for 1.2.0.
            Call("CheckVersion", "{\"version\":\"2.1.0\"}");
            Wait("show_tip('当前已是最新版本')");
            Call("CheckVersion", "{\"version\":\"1.0.0\"}");
            Wait("ShowUpdateButton()");
            Call("BeginUpdate", "{\"version\":\"9.9.9\"}", ",callback");
            Wait("show_tip('没有找到更新包')");
            Call("BeginUpdate", "{\"version\":\"1.2.0\"}", ",callback");
            Wait("callback()");
            Call("CheckNewVersion", "{\"version\":\"1.0.0\"}", ",\"nv\"");
            Assert.Contains("\"hasNew\":true", Wait("nv({"));

            // OsInfo answers twice: the page's OsInfoCallBack gets the version JSON, then the
            // named callback gets the requested type, 2.
            Call("OsInfo", "{\"type\":2}", ",\"os\"");
            Assert.Contains("\"version\":\"2.1.0\"", Wait("OsInfoCallBack({\"version\""));
            Wait("os(2)");

            Call("GetClause", "{}", ",callback");
            Assert.Contains("服务条款", Wait("OnGetClauseCallBack("));
            page.CallFromPage("JSInterface.OpenClausePage(\"0\",callback)");
            Assert.Contains("儿童隐私保护条款", Wait("OnOpenClauseCallBack("));
        }

        [Fact]
        public void Feedback_IsKept_AndAnEmptyOneIsRefused()
        {
            // Empty feedback is refused by both calls. Saved feedback is numbered: the first is 1,
            // and the commitFeedback entry after it gets id 2, so both calls share one count.
            Call("Feedback", "{\"feedbackContent\":\"\"}", ",\"fb\"");
            Wait("fb('操作失败");
            Call("Feedback", "{\"feedbackContent\":\"crash on exit\",\"feedbackContact\":\"a@b.c\"}", ",\"fb\"");
            Wait("fb('感谢您的反馈（第1条）')");
            Call("commitFeedback", "{\"content\":\"\"}", ",callback");
            Wait("callback(false,");
            Call("commitFeedback", "{\"content\":\"slow\"}", ",callback");
            Assert.Contains("\"id\":2", Wait("callback(true,"));
        }
    }
}
