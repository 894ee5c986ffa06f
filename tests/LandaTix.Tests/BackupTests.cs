using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using CefSharp.WinForms;
using LandaTix.Forms;
using Newtonsoft.Json;
using Xunit;

namespace LandaTix.Tests
{
    /// <summary>
    /// The settings page's history backup, group-chat settings and insurance list,
    /// called on JSInterface from a worker thread, as the input line calls, against the server stand-in.
    /// </summary>
    [Collection("ui")]
    public class BackupTests : IDisposable
    {
        private readonly Session s = new Session();
        private readonly ChromiumWebBrowser page;

        public BackupTests()
        {
            page = s.OpenSettings();
        }

        public void Dispose()
        {
            s.Ui.Run(() => { foreach (FSettings f in Application.OpenForms.OfType<FSettings>().ToList()) f.Close(); });
            s.Dispose();
        }

        /// <summary>The page calls method with this JSON text and the rest of its arguments, and waits for a new script holding part.</summary>
        private string Call(string method, string json, string rest, string part)
        {
            int n = page.ScriptLog.Count;
            page.CallFromPage("JSInterface." + method + "(" + JsonConvert.SerializeObject(json) + rest + ")");
            string found = null;
            s.Ui.WaitFor(() => (found = page.ScriptLog.Skip(n).LastOrDefault(x => x.Contains(part))) != null, part + " in " + string.Join("\n", page.ScriptLog));
            return found;
        }

        /// <summary>BackUpHistory: the file picked in its dialog (which must be on the UI thread), then a new script holding part.</summary>
        private void BackUp(string text, string part)
        {
            string file = Path.Combine(Path.GetTempPath(), "backup_" + Guid.NewGuid().ToString("N") + ".txt");
            File.WriteAllText(file, text);
            int n = page.ScriptLog.Count;
            page.CallFromPage("JSInterface.BackUpHistory(callback)");
            Form dlg = null;
            s.Ui.WaitFor(() => (dlg = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == "DialogForm" && f.Visible)) != null, "file dialog");
            bool onUi = !s.Ui.Run(() => dlg.InvokeRequired);
            s.PickFile(file);
            Assert.True(onUi, "the dialog opens on the UI thread");
            s.Ui.WaitFor(() => page.ScriptLog.Skip(n).Any(x => x.Contains(part)), part + " in " + string.Join("\n", page.ScriptLog));
        }

        [Fact]
        public void BackUpHistory_KeepsTheFile_TheFileLogListsIt_AndTextOver200IsRefused()
        {
            BackUp("chat_history-2026", "callback()");
            Assert.Contains("\"size\":17", Call("GetFileLog", "{\"page\":1,\"size\":10,\"name\":\"backup_\"}", ",\"onFiles\"", "onFiles("));
            BackUp("你好 chat history", "callback()");
            BackUp(new string('x', 201), "文件无效");
            Call("UpdateUserInfo", "{\"nickname\":\"Ann\"}", ",callback", "修改失败");
        }

        [Fact]
        public void GroupChat_NoticeBanVerifyAndInvite_AndANoticeWithoutGroupIsRefused()
        {
            Call("SendSettingGroupNotice", "{\"ServerId\":\"g1\",\"Message\":\"Welcome\"}", "", "ModifyServerNoticeByKick(\"g1\")");
            Call("SendSettingGroupAllBan", "{\"ServerId\":\"g1\",\"IsBanned\":1}", "", "SetAllowGroupSpeak(");
            Call("ModifyVerifySetting", "{\"verify\":1}", ",callback", "app.tip('操作成功');");
            Call("ModifyVerifySetting", "{}", ",callback", "app.tip('操作失败，请稍后重试。');");
            Call("UploadGroupInvite", "{\"invite\":0}", ",callback", "app.tip('en-US');");
            Call("UploadGroupInvite", "{}", ",callback", "app.tip('zh-CN');");
            Call("SendSettingGroupNotice", "{\"Message\":\"Welcome\"}", "", "ShowTips('请求失败");
        }

        [Fact]
        public void SecuritySafe_AServedPageTakesNoErrorBranch_ARequestWithoutSizeDoes()
        {
            // The served page is read up to its data key, a placeholder (hidden): the page hears nothing of it.
            page.CallFromPage("JSInterface.GetSecuritySafe(" + JsonConvert.SerializeObject("{\"page\":2,\"size\":2}") + ",\"cb\")");
            Call("GetSecuritySafe", "{\"page\":1}", ",\"cb\"", "<tip-script-start>");
            Call("GetSecuritySafe", "{\"page\":1,\"size\":0}", ",\"cb\"", "<tip-script-start>");
            Assert.Equal(2, page.ScriptLog.Count(x => x.StartsWith("<tip-script-start>")));
        }
    }
}
