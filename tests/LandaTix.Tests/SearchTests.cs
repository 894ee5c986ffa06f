using System.Collections.Generic;
using LandaTix.Code;
using LandaTix.Code.Models;
using Xunit;

namespace LandaTix.Tests
{
    /// <summary>
    /// The main page's session list and search (JSMain.SendMessages.cs, JSMain.LocalSearch.cs, JSMain.ServerSearch.cs, JSMain.FastreplyLists.cs)
    /// against the server stand-in.
    /// </summary>
    [Collection("ui")]
    public class SearchTests : System.IDisposable
    {
        private readonly Session s = new Session();

        public void Dispose()
        {
            s.Dispose();
            SettingCacheManager.Clear();
        }

        [Fact]
        public void SearchesReachThePage()
        {
            ServerFixture.Post("/visitor/send", new { visitorid = "vsearch", name = "Alice Search", text = "hello-search" });
            s.Ui.WaitFor(() => SessionCacheManager.GetSessionItem("vsearch") != null, "session of vsearch");

            // The colleague cache is filled from the page's InitSystem data; this session's init has none.
            SettingCacheManager.AddOperators(new List<OperatorItem> { new OperatorItem { id = 2, operatorname = "op2", jobnum = "A002" } });

            s.Page.CallFromPage("JSCSharp.SearchSession(\"Alice\")");
            Assert.Contains("vsearch", s.WaitScript("pageMain.sender({\"sessionlist\":"));
            s.Page.CallFromPage("JSCSharp.SearchOperator(\"op2\")");
            Assert.Contains("\"jobnum\":\"A002\"", s.WaitScript("pageMain.sender({\"operatorlist\":"));
            // The result's keys are hidden strings (empty): the colleagues found by job number stand last under "".
            s.Page.CallFromPage("JSCSharp.dialogSearch(\"A002\")");
            Assert.Contains("\"operatorname\":\"op2\"", s.WaitScript("miconn.callfun('dialogSearch',"));

            s.Page.CallFromPage("JSCSharp.Main_SearchChatLogs(\"{\\\"key\\\":\\\"HELLO-SEARCH\\\"}\",callback)");
            s.WaitScript("hello-search", "callback(");
            s.Page.CallFromPage("JSCSharp.Main_SearchUsers(\"{\\\"key\\\":\\\"two\\\"}\",callback)");
            s.WaitScript("Operator Two", "callback(");
            s.Page.CallFromPage("JSCSharp.GetServerSessionList(callback,\"{\\\"nickname\\\":\\\"alice\\\"}\")");
            s.WaitScript("\\\"nickname\\\":\\\"Alice Search\\\"", "callback(");
        }
    }
}
