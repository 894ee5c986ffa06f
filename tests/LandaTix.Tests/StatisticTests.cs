/*
 * Posts two visitor messages and waits until the visitor's session is cached. It then calls four
 * statistics methods on the main page and waits for each callback to carry the counts the server
 * holds: one session with two visitor messages, the work orders, and admin's logins.
 */
using System;
using Xunit;

namespace LandaTix.Tests
{
    /// <summary>
    /// Statistics dashboards: JSMain.StatsWorkOrders.cs's sts* calls through DataCache and
    /// JSMain.StsPage.cs's through StatisticManager, counted by the server stand-in from what it stores.
    /// </summary>
    [Collection("ui")]
    public class StatisticTests : IDisposable
    {
        private readonly Session s = new Session();

        public void Dispose()
        {
            s.Dispose();
        }

        [Fact]
        public void Dashboards_CountTheStoredSessionsOrdersAndLogins()
        {
            ServerFixture.Post("/visitor/send", new { visitorid = "vsts", name = "Ann", text = "hi" });
            ServerFixture.Post("/visitor/send", new { visitorid = "vsts", name = "Ann", text = "again" });
            // The statistics calls are made only after the session is cached, so the counts
            // include it.
            s.Ui.WaitFor(() => LandaTix.Code.SessionCacheManager.GetSessionItem("vsts") != null, "session");

            s.Page.CallFromPage("JSCSharp.stsDialogueStatisticData(callback,\"{}\")");
            // Each count appears with escaped quotes because the result is a JSON string inside
            // the callback's argument.
            Assert.Contains("\\\"visitormessages\\\":2", s.WaitScript("\\\"sessions\\\":1", "callback("));
            s.Page.CallFromPage("JSCSharp.stsGetWorkOrderStatistic(callback,\"{}\")");
            s.WaitScript("\\\"total\\\":4,\\\"untreated\\\":3", "callback(");
            s.Page.CallFromPage("JSCSharp.stsLoginStatisticData(callback,\"{}\")");
            s.WaitScript("\\\"operatorname\\\":\\\"admin\\\",\\\"logins\\\":1", "callback(");
            s.Page.CallFromPage("JSCSharp.stsStatisticData(callback,\"{}\")");
            // This reply has a space after each colon, unlike the other three, so the parts are
            // written to match it.
            Assert.Contains("\\\"success\\\": true", s.WaitScript("\\\"sessions\\\": 1", "callback("));
        }
    }
}
