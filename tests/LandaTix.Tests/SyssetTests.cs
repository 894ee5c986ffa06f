/*
 * Drives the settings window's page through JSInterface calls that save system settings and the
 * operator's user settings on the server, then read them back by name, by operator and with
 * components. Each Call notes the script log length, invokes the method and returns the newest
 * later script that contains the expected fragment. Args turns a logged callback(...) script into
 * its JSON arguments. Settings are written as JSON text, and Q wraps that text once more as a
 * string literal. The constructor opens the settings window, and Dispose closes it before the
 * session ends.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using CefSharp.WinForms;
using LandaTix.Code.Common;
using LandaTix.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace LandaTix.Tests
{
    /// <summary>
    /// System settings and the operator's user settings (JSSettings.ChatUserSettings.cs) from the
    /// settings window's page, against the server stand-in.
    /// </summary>
    [Collection("ui")]
    public class SyssetTests : IDisposable
    {
        private readonly Session s = new Session();
        private ChromiumWebBrowser page;

        public SyssetTests()
        {
            page = s.OpenSettings();
        }

        public void Dispose()
        {
            s.Ui.Run(() => { foreach (FSettings f in Application.OpenForms.OfType<FSettings>().ToList()) f.Close(); });
            s.Dispose();
        }

        /// <summary>
        /// Wraps JSON text as a quoted JSON string with its inner quotes escaped, because the
        /// page's methods take their JSON as a string.
        /// </summary>
        private static string Q(string json)
        {
            return JsonConvert.SerializeObject(json);
        }

        /// <summary>Calls the page method and waits for a new script that contains part.</summary>
        private string Call(string call, string part)
        {
            int before = page.ScriptLog.Count;
            page.CallFromPage("JSInterface." + call);
            string found = null;
            s.Ui.WaitFor(() => (found = page.ScriptLog.Skip(before).LastOrDefault(x => x.Contains(part))) != null, part + " in " + string.Join("\n", page.ScriptLog));
            return found;
        }

        /// <summary>The callback's arguments.</summary>
        private static JArray Args(string script)
        {
            // Strips "callback(" from the front (9 characters) and the closing parenthesis from
            // the end; the count removes the ten characters of "callback()". For example,
            // callback("a",0), of length 15, yields "a",0, which parses as a two-element array.
            return JArray.Parse("[" + script.Substring("callback(".Length, script.Length - "callback()".Length) + "]");
        }

        [Fact]
        public void SavedSettings_ReadBackByName_ByOperator_AndWithComponents()
        {
            // The second callback argument is the result code, 0 on success. The next call saves
            // SOUND_ON as 0 for operator 2 only.
            Assert.Equal(0, (int)Args(Call("saveSettingsWithCallback(callback," + Q("[{\"setid\":\"SOUND_ON\",\"setval\":\"1\"},{\"setid\":\"userSettings\",\"setval\":\"big\"}]") + ")", "callback("))[1]);
            Assert.Equal(0, (int)Args(Call("saveSettingWithCallback(callback," + Q("{\"setid\":\"SOUND_ON\",\"setval\":\"0\",\"op\":\"2\"}") + ")", "callback("))[1]);

            Call("SaveSetting(" + Q("{\"setid\":\"VOLUME\",\"setval\":\"7\"}") + ",\"done\")", "done('");
            // The first argument is JSON text again, so it is parsed as an array, and Single
            // requires exactly one matching row.
            Assert.Equal("7", (string)JArray.Parse((string)Args(Call("GetSystemSettings(" + Q("[{\"name\":\"VOLUME\"}]") + ",callback)", "callback("))[0]).Single()["paramvalue"]);

            JArray byName = JArray.Parse((string)Args(Call("GetSystemSettings(" + Q("[{\"name\":\"SOUND_ON\"}]") + ",callback)", "callback("))[0]);
            // Read without an operator, SOUND_ON still gives the system-wide 1, not operator 2's
            // 0.
            Assert.Equal("1", (string)byName.Single()["paramvalue"]);
            Assert.Equal("big", (string)JObject.Parse((string)Args(Call("GetSetting_New_All(callback)", "callback("))[0])["setting"]["userSettings"]);

            JObject byOp = JObject.Parse((string)Args(Call("GetSystemSettingsByOp(\"2\",callback)", "callback("))[0]);
            // For operator 2, its own SOUND_ON of 0 replaces the system value, while userSettings,
            // saved only system-wide, comes through unchanged.
            Assert.Equal("0", (string)byOp["params"]["SOUND_ON"]);
            Assert.Equal("big", (string)byOp["params"]["userSettings"]);
            Assert.Equal("2", (string)byOp["current_op"]);

            // This method returns an HttpResult to the caller instead of running a callback, so
            // its Html is read directly.
            HttpResult cpts = (HttpResult)page.CallFromPage("JSInterface.GetSystemSettingsWithCpts([{\"name\":\"userSettings\"}])");
            Assert.Equal("big", (string)JObject.Parse(cpts.Html)["data"]["params"].Single()["paramvalue"]);
        }

        [Fact]
        public void ASettingWithoutName_AndAnUnreachableSearchEngine_AreNotSaved()
        {
            // A setting without a setid is refused, and the second callback argument carries the
            // code 1001.
            Assert.Equal(1001, (int)Args(Call("SaveSystemSettings(" + Q("[{\"setval\":\"x\"}]") + ",callback)", "callback("))[1]);
            // The same through SaveSystemSettings_ex: the page shows the failure, then gets the code.
            Assert.Equal(1001, (int)Args(Call("SaveSystemSettings_ex(" + Q("[{\"setval\":\"x\"}]") + ",callback,1,\"op1\")", "callback("))[3]);
            // Assert.Contains on the log list requires a script equal to this whole text, not one
            // that merely contains it.
            Assert.Contains("showError('保存失败')", page.ScriptLog);

            string engines = "[{\"setid\":\"DEFAULT_WEB_SEARCH_ENGINE\",\"setval\":\"[{\\\"url\\\":\\\"http://127.0.0.1:8080/nosuch\\\"}]\"}]";
            // The engine URL is checked before saving. A path the server does not serve produces
            // the alert and stores nothing, so reading the setting back gives an empty array.
            Call("SaveSettings(" + Q(engines) + ",callback)", "layer.alert('搜索引擎地址无法访问");
            Assert.Equal("[]", ((string)Args(Call("GetSystemSettings(" + Q("[{\"name\":\"DEFAULT_WEB_SEARCH_ENGINE\"}]") + ",callback)", "callback("))[0]).Trim());

            // A URL the server answers passes the check and is saved.
            Call("SaveSettings(" + Q(engines.Replace("/nosuch", "/ds/query?accountid=100100")) + ",callback)", "callback(");
            Assert.Contains("ds/query", (string)JArray.Parse((string)Args(Call("GetSystemSettings(" + Q("[{\"name\":\"DEFAULT_WEB_SEARCH_ENGINE\"}]") + ",callback)", "callback("))[0]).Single()["paramvalue"]);
        }

        [Fact]
        public void SaveUserSetting_KeepsTheOperatorsSettings_AndRefusesAnEmptyOne()
        {
            Call("SaveUserSetting(" + Q("{\"fontsize\":14}") + ",\"done\")", "done(");
            string all = Call("SaveUserSetting(" + Q("{\"theme\":\"dark\"}") + ",\"done\")", "done(");
            // The second save merges into the first rather than replacing it, so both keys come
            // back in the done script.
            Assert.Equal("done('{\"fontsize\":14,\"theme\":\"dark\"}')", all);
            // An empty object is refused with an alert instead of a done call.
            Call("SaveUserSetting(\"{}\",\"done\")", "alert('");
        }
    }
}
