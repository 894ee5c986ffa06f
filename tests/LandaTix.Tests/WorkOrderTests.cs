/*
 * Covers the main page's work order calls against the test server: adding, editing, listing and
 * deleting orders while the page is kept informed of the untreated count. It also covers caching
 * an opened order until the page removes it, private messages, customers, queries and the Excel
 * export. Each step calls the page and waits for a matching script, so the steps in a test run in
 * order and each relies on the server state the previous step left. WaitUntreated reads only the
 * most recent script mentioning untreatedwork, so an older count in the log cannot satisfy it.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using LandaTix.Code.Cache;
using Xunit;

namespace LandaTix.Tests
{
    /// <summary>
    /// Work orders: the list and its changes (JSMain.StatsWorkOrders.cs through DataCache,
    /// JSMain.UserMain.cs, JSMain.LoginArgs.cs, JSMain.RobotDicts.cs), private messages, customers and the query
    /// (JSMain.WorkOrderExport.cs through CommonEvents), the Excel export against the server stand-in.
    /// </summary>
    [Collection("ui")]
    public class WorkOrderTests : IDisposable
    {
        private readonly Session s = new Session();

        public void Dispose()
        {
            s.Dispose();
        }

        private void WaitUntreated(int count)
        {
            // Matching the count right before the closing brace keeps, for example, 2 from
            // matching ":20}".
            s.Ui.WaitFor(() => s.Page.ScriptLog.LastOrDefault(x => x.Contains("untreatedwork"))?.Contains("\"untreatedwork\":" + count + "}") == true, "untreated work orders " + count);
        }

        [Fact]
        public void AddEditListDelete_TheUntreatedCountFollows_AndTheOpenedOrderIsCachedUntilRemoved()
        {
            s.Page.CallFromPage("JSCSharp.workOrderInit('{}',callback)");
            Assert.Contains("Service request", s.WaitScript("UntreatedCount", "callback("));
            // The server starts with two untreated orders; each later wait follows that number
            // through the changes.
            WaitUntreated(2);

            s.Page.CallFromPage("JSCSharp.addWorkOrder('{\"title\":\"Broken link\",\"visitorid\":\"v9\",\"typeid\":1}',callback)");
            // The new order gets number WO000005, and its id 5 is used by the following edit and
            // deletes.
            Assert.Contains("WO000005", s.WaitScript("Broken link", "callback("));
            WaitUntreated(3);
            // Setting state to 1 takes the order out of the untreated count, from 3 back to 2.
            s.Page.CallFromPage("JSCSharp.editWorkOrder('{\"id\":5,\"state\":1}',callback)");
            WaitUntreated(2);
            s.Page.CallFromPage("JSCSharp.getWorkOrderList('{\"VisitorId\":\"v9\",\"PageIndex\":1,\"PageSize\":20}',callback)");
            Assert.Contains("\\\"state\\\":1", s.WaitScript("TotalCount\\\":1", "callback("));
            // Deleting orders 5 and 2 reports Count 2 and drops the untreated count to 1. Editing
            // order 5 afterwards must then fail with 1001.
            s.Page.CallFromPage("JSCSharp.batchDelWorkOrder('{\"ids\":\"5,2\"}',callback)");
            s.WaitScript("{\\\"Count\\\":2}", "callback(");
            WaitUntreated(1);
            s.Page.CallFromPage("JSCSharp.editWorkOrder('{\"id\":5,\"title\":\"gone\"}',callback)");
            s.WaitScript("\\\"ErrorCode\\\":1001", "callback(");

            s.Page.CallFromPage("JSCSharp.workOrderSetTableHeader('[\"wonum\",\"title\"]',callback)");
            // The saved header comes back as a JSON text inside the Data string, hence the doubled
            // escaping.
            s.WaitScript("\\\"Data\\\":\\\"[\\\\\\\"wonum\\\\\\\",", "callback(");

            s.Page.CallFromPage("JSCSharp.GetWorkOrder('{\"id\":1}',callback)");
            s.WaitScript("Refund request", "callback(");
            // Opening order 1 puts it in WorkOrderCacheManager's history under its id, and
            // removeHistoryWorkOrders empties that entry again. The ?. covers the time before the
            // entry exists.
            s.Ui.WaitFor(() => WorkOrderCacheManager.GetHistoryWorkOrders("1")?.Count == 1, "order 1 cached");
            s.Page.CallFromPage("JSCSharp.removeHistoryWorkOrders(\"1\",callback)");
            s.Ui.WaitFor(() => WorkOrderCacheManager.GetHistoryWorkOrders("1").Count == 0, "order 1 removed from the cache");

            s.Page.CallFromPage("JSCSharp.loadWorkOrderInfo(callback,\"v1\")");
            // For visitor v1 the reply must hold both the Refund request and the Address change
            // orders.
            Assert.Contains("Refund request", s.WaitScript("Address change", "callback("));
        }

        [Fact]
        public void PrivateMessage_Customer_AndQuery_AreKeptOnTheOrder()
        {
            s.Page.CallFromPage("JSCSharp.workOrderAddMessage('{\"id\":1,\"content\":\"call back tomorrow\"}',callback)");
            // Private message replies go through miconn.callfun to the workOrderPage
            // addprivatemessage handler rather than the callback, and empty content is refused
            // with 1001.
            s.WaitScript("call back tomorrow", "miconn.callfun('workOrderPage','addprivatemessage'");
            s.Page.CallFromPage("JSCSharp.workOrderAddMessage('{\"id\":1,\"content\":\"\"}',callback)");
            s.WaitScript("\"ErrorCode\":1001", "miconn.callfun('workOrderPage','addprivatemessage'");

            // The customer id s1_c7_1 is passed whole; c7 must come back, and then appear in the
            // order's detail together with the private message.
            s.Page.CallFromPage("JSCSharp.workOrderEditCustomer(\"s1_c7_1\",callback)");
            s.WaitScript("c7", "callback(");
            s.Page.CallFromPage("JSCSharp.workOrderDetail('{\"id\":1}',callback)");
            string detail = s.WaitScript("WO000001", "callback(");
            Assert.Contains("call back tomorrow", detail);
            Assert.Contains("c7", detail);

            // The same callback is passed twice, and the query for OwnerOId 2 must return the
            // Address change order.
            s.Page.CallFromPage("JSCSharp.workorderQuery('{\"OwnerOId\":2}',callback,callback)");
            s.WaitScript("Address change", "callback(");
        }

        [Fact]
        public void Export_AsksWhereToSave_AndWarnsWhenTheWorkbookCannotBeWritten()
        {
            string path = Path.Combine(Path.GetTempPath(), "landatix-wo-" + Guid.NewGuid().ToString("N") + ".xls");
            try
            {
                s.Page.CallFromPage("JSCSharp.workorderExport('{\"ordercount\":1,\"orderlist\":[{\"title\":\"Refund\"}],\"messagelist\":[]}')");
                // The export shows a modal save dialog, whose file name box and Save button are
                // found among its controls and used directly.
                s.Ui.WaitFor(() => Application.OpenForms.Cast<Form>().Any(IsSaveDialog), "save dialog");
                s.Ui.Run(() =>
                {
                    Form dialog = Application.OpenForms.Cast<Form>().First(IsSaveDialog);
                    dialog.Controls.OfType<ComboBox>().Single(c => c.DropDownStyle == ComboBoxStyle.DropDown).Text = path;
                    dialog.Controls.OfType<Button>().Single(b => b.Text == "Save").PerformClick();
                });
                // The column names and the extensions are hidden strings (GetString, empty): the
                // workbook is not written and the warning shows.
                CloseWarning("");
                // FileInfo.Length throws for a missing file, so this shows the named file exists
                // but is empty.
                Assert.Equal(0, new FileInfo(path).Length);

                // An ordercount of 10001 gets a warning instead of a save dialog, so no save
                // dialog may be open after the warning closes.
                s.Page.CallFromPage("JSCSharp.workorderExport('{\"ordercount\":10001,\"orderlist\":[],\"messagelist\":[]}')");
                CloseWarning("提示");
                Assert.False(s.Ui.Run(() => Application.OpenForms.Cast<Form>().Any(IsSaveDialog)));
            }
            finally
            {
                File.Delete(path);
            }
        }

        private void CloseWarning(string title)
        {
            // Waits for a message box with the given title, then closes the first message box that
            // is open.
            s.Ui.WaitFor(() => Application.OpenForms.Cast<Form>().Any(f => IsMessageBox(f) && f.Text == title), "warning " + title);
            s.Ui.Run(() => Application.OpenForms.Cast<Form>().First(IsMessageBox).Close());
        }

        private static bool IsSaveDialog(Form f)
        {
            // The dialog is matched by its full type name because its form class is not public.
            return f.GetType().FullName == "System.Windows.Forms.CommonDialog+DialogForm";
        }

        private static bool IsMessageBox(Form f)
        {
            return f.GetType().FullName.Contains("MessageBox");
        }
    }
}
