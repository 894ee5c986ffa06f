/*
 * Checks the settings page's login lock, device activation, authorization code and operator list
 * calls on JSInterface, reading each reply from the scripts the page logs. Every test opens its
 * own settings window through a fresh Session, and Dispose closes all FSettings forms on the UI
 * thread before disposing the session. Call records the log count, makes the page call and waits
 * for the newest later script that starts with the given prefix. Arg then strips that prefix and
 * parses the single argument, whether it arrives as a JSON object or as a string holding JSON
 * text.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using CefSharp.WinForms;
using LandaTix.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace LandaTix.Tests
{
    /// <summary>
    /// Login security, function authorization codes and the user list from the
    /// settings window's page, against the server stand-in.
    /// </summary>
    [Collection("ui")]
    public class SecurityTests : IDisposable
    {
        private readonly Session s = new Session();
        private ChromiumWebBrowser page;

        public SecurityTests()
        {
            page = s.OpenSettings();
        }

        public void Dispose()
        {
            s.Ui.Run(() => { foreach (FSettings f in Application.OpenForms.OfType<FSettings>().ToList()) f.Close(); });
            s.Dispose();
        }

        /// <summary>Makes the page call (from this worker thread, as the input line does) and waits for a new script that starts with start.</summary>
        private string Call(string call, string start)
        {
            int before = page.ScriptLog.Count;
            page.CallFromPage("JSInterface." + call);
            string found = null;
            // Skip(before) keeps an earlier reply with the same prefix from matching; the failure
            // message lists the whole log.
            s.Ui.WaitFor(() => (found = page.ScriptLog.Skip(before).LastOrDefault(x => x.StartsWith(start))) != null, start + " in " + string.Join("\n", page.ScriptLog));
            return found;
        }

        /// <summary>
        /// Makes JSON text a JS string literal: {"page":1} becomes "{\"page\":1}".
        /// </summary>
        private static string Q(string json)
        {
            return JsonConvert.SerializeObject(json);
        }

        /// <summary>The script's one argument (a callback's JSON text read as the object it holds).</summary>
        private static JObject Arg(string script, string start)
        {
            // ';' is trimmed before ')' because it comes last: devices({...}); becomes {...}. An
            // argument that is neither a string nor an object makes the cast throw.
            JToken arg = JToken.Parse(script.Substring(start.Length).TrimEnd(';').TrimEnd(')'));
            return arg.Type == JTokenType.String ? JObject.Parse((string)arg) : (JObject)arg;
        }

        [Fact]
        public void LoginLock_Saved_AndTheLoginsDevice_ListedUntilActivated()
        {
            // Saving loginlock 1 gives a notice that names the setting; an empty object is refused
            // with a warning carrying the failure text.
            Assert.Contains("loginlock", Call("SettingChangeLoginLock(" + Q("{\"loginlock\":1}") + ",callback)", "Show.Notice("));
            Assert.Contains("操作失败", Call("SettingChangeLoginLock(\"{}\",callback)", "Show.Warning("));

            // The only unactivated device listed is this client's own, and the page size is echoed
            // back.
            JObject list = Arg(Call("SearchNotActiveDeviceList(" + Q("{\"page\":1,\"size\":10}") + ",\"devices\")", "devices("), "devices(");
            JToken device = list["list"].Single();
            Assert.Equal(LandaTix.Code.Config.ClientID, (string)device["clientid"]);
            Assert.Equal(10, (int)list["size"]);

            // Activating by the listed id returns active 1, after which the unactivated list is
            // empty.
            JObject active = Arg(Call("UpdateDeviceActive(" + Q("{\"id\":" + device["id"] + "}") + ",callback)", "callback("), "callback(");
            Assert.Equal(1, (int)active["active"]);
            Assert.Equal(0, (int)Arg(Call("SearchNotActiveDeviceList(" + Q("{\"page\":1,\"size\":10}") + ",\"devices\")", "devices("), "devices(")["total"]);
        }

        [Fact]
        public void CheckAuthCode_AcceptsACodeTheAccountHolds()
        {
            // ServerFixture's account holds this code, so the reply succeeds and echoes eFunction
            // 4.
            JObject reply = Arg(Call("CheckAuthCode(" + Q("{\"eFunction\":4,\"authCode\":\"DY-7F3K-9Q2M\"}") + ",\"checked\")", "checked("), "checked(");
            Assert.True((bool)reply["success"]);
            Assert.Equal(4, (int)reply["data"]["eFunction"]);
        }

        [Fact]
        public void CheckAuthCode_RefusesAWrongCode()
        {
            // The wait is for a script starting with the failure text, and no checked( callback is
            // ever logged.
            Call("CheckAuthCode(" + Q("{\"eFunction\":4,\"authCode\":\"DY-0000-0000\"}") + ",\"checked\")", "操作失败，请稍后重试。");
            Assert.DoesNotContain(page.ScriptLog, x => x.StartsWith("checked("));
        }

        [Fact]
        public void UserList_PagesTheOperators_AndGetSetting_ReadsTheOperatorsSettings()
        {
            const string start = "$('.settings').load_page_list(";
            // With two operators and a page size of 1, page 2 holds only op2 while total stays 2;
            // the keyword adm narrows page 1 to admin.
            JObject second = Arg(Call("get_pageList(" + Q("{\"page\":2,\"size\":1,\"keyword\":\"\"}") + ")", start), start);
            Assert.Equal(2, (int)second["total"]);
            Assert.Equal("op2", (string)second["list"].Single()["operatorname"]);
            Assert.Equal(2, (int)second["page"]);
            Assert.Equal("admin", (string)Arg(Call("get_pageList(" + Q("{\"page\":1,\"size\":10,\"keyword\":\"adm\"}") + ")", start), start)["list"].Single()["operatorname"]);

            // The value saved by UpdateUserSetting is read back by getSetting through
            // load_msg_setting.
            Call("UpdateUserSetting(" + Q("{\"name\":\"newmsg\",\"value\":\"popup\"}") + ",callback)", "callback(");
            Assert.Equal("popup", (string)Arg(Call("getSetting(" + Q("{\"token\":\"t\"}") + ")", "$('.settings').load_msg_setting("), "$('.settings').load_msg_setting(")["newmsg"]);
        }
    }
}
