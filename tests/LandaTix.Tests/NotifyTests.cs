/*
 * Drives the notification features through the page bridge and checks up to three views of each
 * change: the day's chat log for sound playback, the rows of the notification window's list view,
 * and the Chat_Notify rows a database query returns. Each test gets its own Session, released in
 * Dispose. The class is in the "ui" collection, so its tests never run in parallel with other
 * tests in that collection. In the notification test every step builds on the read marks left by
 * the step before, so the steps must stay in order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using JNotify;
using LandaTix.Code;
using LandaTix.Code.Common;
using Newtonsoft.Json;
using Xunit;

namespace LandaTix.Tests
{
    /// <summary>
    /// Default sounds and the notification centre (kept in MariaDB's Chat_Notify).
    /// </summary>
    [Collection("ui")]
    public class NotifyTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new instance of the class for each fact, so every test gets a fresh
        /// session, which Dispose releases.
        /// </summary>
        private readonly Session s = new Session();

        public void Dispose()
        {
            s.Dispose();
        }

        /// <summary>The notification window's rows: the unread mark and the title.</summary>
        private string[] Shown()
        {
            // The list view is read inside Ui.Run because WinForms controls must be touched on
            // their own thread. Each row joins the item text with its second column, so an unread
            // "Price" reads as "●Price" and a read one as "Price".
            return s.Ui.Run(() => frm_notify.GetInstance().Controls.OfType<ListView>().Single().Items.Cast<ListViewItem>().Select(i => i.Text + i.SubItems[1].Text).ToArray());
        }

        private static string[] Stored(string a, string b)
        {
            // Concatenating IsRead and ID gives "0"+id for an unread row and "1"+id for a read
            // one. Only this account's rows among the two ids are returned, so an empty array
            // means both rows are gone. Ordering by ID keeps the order stable: the ids start with
            // a, b or c, so a comes before b and b before c.
            return new MySqlHelper().Find<string>("select concat(IsRead, ID) from Chat_Notify Where Sender={0} and ID in ({1},{2}) order by ID", new Dictionary<string, object> { { "s", Config.AccountID }, { "a", a }, { "b", b } }).ToArray();
        }

        [Fact]
        public void DefaultSound_Plays_AMissingOneIsLogged_TheProgramRunsOn()
        {
            // The current size of the day's log is recorded so that logged() skips the earlier
            // bytes and reads only what this test writes.
            string log = Config.CacheDir + "/Logs" + "\\Chat_" + DateTime.Now.ToString("yyyyMMdd") + ".log";
            long start = File.Exists(log) ? new FileInfo(log).Length : 0;
            Func<string> logged = () => File.Exists(log) ? Encoding.UTF8.GetString(File.ReadAllBytes(log).Skip((int)start).ToArray()) : "";
            s.Page.CallFromPage("JSCSharp.playSound(\"soundtip.wav\")");
            s.Page.CallFromPage("JSCSharp.playSound(\"nosuch.wav\")");
            // The test waits for the missing sound's entry before checking that the existing sound
            // left none.
            s.Ui.WaitFor(() => logged().Contains("PlaySound:nosuch.wav"), "the missing sound logged");
            Assert.DoesNotContain("PlaySound:soundtip.wav", logged());
            // A bridge call still answers with JSON after the failed playback, so the program kept
            // running.
            Assert.Contains("\"name\":\"", (string)s.Page.CallFromPage("JSCSharp.getAboutInfo()"));
        }

        [Fact]
        public void NotificationWindow_ShowsAndKeeps_WhatEachCallChanges()
        {
            // Wait for the synced notices first. The rows() filter below keeps only this test's
            // titles, so the synced rows never affect the comparisons.
            s.Ui.WaitFor(() => Shown().Contains("●Maintenance"), "the synced notices");
            string a = "a" + Guid.NewGuid().ToString("N"), b = "b" + Guid.NewGuid().ToString("N");
            string[] mine = { "Price", "Holiday", "●Price", "●Holiday" };
            Func<string[]> rows = () => Shown().Where(mine.Contains).ToArray();
            var list = new[] { new { id = a, title = "Price", content = "New prices from May." }, new { id = b, title = "Holiday", content = "Closed on Monday." } };
            // The list is serialized twice. The inner call makes the JSON text the bridge expects,
            // and the outer call turns that text into a quoted JavaScript string for the call
            // expression.
            s.Page.CallFromPage("JSCSharp.loadNotifyData(" + JsonConvert.SerializeObject(JsonConvert.SerializeObject(list)) + ")");
            Assert.True(s.Ui.Run(() => frm_notify.GetInstance().Visible));
            Assert.Equal(new[] { "●Price", "●Holiday" }, rows());
            Assert.Equal(new[] { "0" + a, "0" + b }, Stored(a, b));

            // Marking b read removes its mark in the window and changes its stored IsRead from 0
            // to 1, while a stays unread.
            s.Page.CallFromPage("JSCSharp.notifyMarkSingleRead(\"{\\\"id\\\":\\\"" + b + "\\\"}\")");
            Assert.Equal(new[] { "●Price", "Holiday" }, rows());
            Assert.Equal(new[] { "0" + a, "1" + b }, Stored(a, b));
            // handed over again without a read mark, as the sync does: b stays read, a new one arrives unread
            string c = "c" + Guid.NewGuid().ToString("N");
            // ParseData receives b again together with a new notice c, with no read flag on
            // either. b keeps its stored 1 instead of going back to 0, and c is added with 0.
            s.Ui.Run(() => frm_notify.GetInstance().ParseData(JsonConvert.SerializeObject(new[] { list[1], new { id = c, title = "Offer", content = "Two for one." } })));
            Assert.Equal(new[] { "●Price", "Holiday" }, rows());
            Assert.Contains("●Offer", Shown());
            Assert.Equal(new[] { "1" + b, "0" + c }, Stored(b, c));

            // With the unread filter on, only Price remains among this test's rows, because
            // Holiday was read.
            s.Page.CallFromPage("JSCSharp.getUnreadNotifyData()");
            Assert.Equal(new[] { "●Price" }, rows());

            // Marking all read removes the mark from the row still shown and sets IsRead to 1 for
            // both a and b. Loading the unread view again then shows none of this test's rows.
            s.Page.CallFromPage("JSCSharp.notifyMarkAllRead()");
            Assert.Equal(new[] { "Price" }, rows());
            Assert.Equal(new[] { "1" + a, "1" + b }, Stored(a, b));
            s.Page.CallFromPage("JSCSharp.getUnreadNotifyData()");
            Assert.Empty(rows());

            // b is loaded again on its own, as a single object rather than an array.
            // notifyClearAll then empties the window and deletes both a and b from the table.
            s.Page.CallFromPage("JSCSharp.loadNotifyData(" + JsonConvert.SerializeObject(JsonConvert.SerializeObject(list[1])) + ")");
            s.Page.CallFromPage("JSCSharp.notifyClearAll()");
            Assert.Empty(rows());
            Assert.Empty(Stored(a, b));
        }
    }
}
