using System;
using System.Linq;
using System.Windows.Forms;
using CefSharp.WinForms;
using LandaTix.Forms;
using Xunit;

namespace LandaTix.Tests
{
    /// <summary>
    /// Settings load and save through the settings page's other endpoints:
    /// the settings window opened from the main page, its page's calls on JSInterface against the
    /// server stand-in.
    /// </summary>
    [Collection("ui")]
    public class OtherSettingsTests : IDisposable
    {
        private readonly Session s = new Session();
        private readonly ChromiumWebBrowser page;

        public OtherSettingsTests()
        {
            page = s.OpenSettings();
        }

        public void Dispose()
        {
            s.Ui.Run(() => { foreach (FSettings f in Application.OpenForms.OfType<FSettings>().ToList()) f.Close(); });
            s.Dispose();
        }

        /// <summary>The page calls method with this JSON text as its first argument.</summary>
        private void Call(string method, string json, string rest)
        {
            page.CallFromPage("JSInterface." + method + "(" + Newtonsoft.Json.JsonConvert.SerializeObject(json) + rest + ")");
        }

        /// <summary>Waits until the page has been sent count scripts holding part.</summary>
        private void Wait(string part, int count = 1)
        {
            s.Ui.WaitFor(() => page.ScriptLog.Count(x => x.Contains(part)) >= count, part + " in " + string.Join("\n", page.ScriptLog));
        }

        [Fact]
        public void SavedSettingsAreReadBack_TheOperatorsOwnOverTheAccounts_AlsoThroughAnotherEndpoint()
        {
            Call("SaveSystemSetting", "{\"autoAccept\":\"1\",\"maxChats\":5}", ",callback");
            Wait("callback()");
            Call("GetSystemSetting", "{\"name\":\"maxChats\"}", ",callback");
            Wait("callback(\"5\")");

            Call("UpdateUserSetting", "{\"name\":\"maxChats\",\"value\":3}", ",callback");
            Wait("callback()", 2);
            Call("GetSystemSetting", "{}", ",callback");
            Wait("callback(\"{\\\"autoAccept\\\":\\\"1\\\",\\\"maxChats\\\":3}\")");

            Call("GetSettings", "{}", ",\"loaded\"");
            Wait("loaded({success:true,data:{\"autoAccept\":\"1\",\"maxChats\":3}})");
        }

        [Fact]
        public void AnEmptySaveIsRefusedWithTheServersMessage_AndAnUnknownSettingTakesTheErrorBranch()
        {
            Call("SaveSystemSetting", "{}", ",callback");
            Wait("showBottomMsg(\"操作失败，请稍后重试。:no settings given\")");
            Call("GetSystemSetting", "{\"name\":\"nothing\"}", ",callback");
            Wait("showBottomMsg('操作失败，请稍后重试。')");
            Call("ClientSave", "{}", ",\"cb\"");
            Wait("cb({\"code\":0,\"message\":\"请求失败，请稍后重试。\"})");
            Assert.DoesNotContain(page.ScriptLog, x => x.StartsWith("callback("));
        }
    }
}
