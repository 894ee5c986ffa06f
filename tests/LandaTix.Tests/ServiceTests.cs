/*
 * Exercises the settings window's service configuration calls on JSInterface against
 * ServerFixture; each test saves something through the page and reads it back through the page,
 * ServerFixture or the client's caches. Call takes a method name and an already formatted argument
 * list and waits for the first new script containing part. J serializes twice so an object arrives
 * as a JS string of JSON text, and Reply unwraps a callback's argument whether it is an object or
 * such a string. Seed posts straight to ServerFixture with the session's SID, to create data the
 * page then reads or to query what the page changed.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using CefSharp.WinForms;
using LandaTix.Code;
using LandaTix.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace LandaTix.Tests
{
    /// <summary>
    /// The settings window's service configuration: the settings page's calls on its bridge
    /// (JSInterface) in the window JSCSharp.MainLoad("FSettings") opens, against the server stand-in.
    /// </summary>
    [Collection("ui")]
    public class ServiceTests : IDisposable
    {
        private readonly Session s = new Session();
        private ChromiumWebBrowser page;

        public ServiceTests()
        {
            page = s.OpenSettings();
        }

        public void Dispose()
        {
            s.Ui.Run(() => { foreach (FSettings f in Application.OpenForms.OfType<FSettings>().ToList()) f.Close(); });
            s.Dispose();
        }

        /// <summary>The page calls method(args…), a JSON text argument given as a JS string; the next new script line that contains part.</summary>
        private string Call(string method, string args, string part)
        {
            int n = page.ScriptLog.Count;
            page.CallFromPage("JSInterface." + method + "(" + args + ")");
            string found = null;
            // FirstOrDefault takes the earliest match after n, and the failure message lists only
            // the scripts logged since the call.
            s.Ui.WaitFor(() => (found = page.ScriptLog.Skip(n).FirstOrDefault(x => x.Contains(part))) != null, part + " in " + string.Join("\n", page.ScriptLog.Skip(n)));
            return found;
        }

        /// <summary>
        /// new { id = 9 } becomes the JS string "{\"id\":9}".
        /// </summary>
        private static string J(object o) { return JsonConvert.SerializeObject(JsonConvert.SerializeObject(o)); }

        /// <summary>The reply a callback line carries: callback("{…}") or callback({…}).</summary>
        private static JToken Reply(string line)
        {
            // Takes the text between the first '(' and the last ')' so parentheses inside the
            // argument survive; callback("{\"code\":0}") yields a string that is parsed again into
            // {"code":0}.
            JToken arg = JArray.Parse("[" + line.Substring(line.IndexOf('(') + 1, line.LastIndexOf(')') - line.IndexOf('(') - 1) + "]")[0];
            return arg.Type == JTokenType.String ? JToken.Parse((string)arg) : arg;
        }

        private static JObject Seed(string path, object body)
        {
            JObject o = JObject.FromObject(body);
            // Every seeded body carries the SID.
            o["sid"] = Config.SID;
            return ServerFixture.Post(path, o);
        }

        [Fact]
        public void AppAccessBcpEvaluationAndInfoAccess_AreKeptAndReadBack()
        {
            // Adding an app returns code 0 and init then lists appid a1; editing id 9, never
            // added, and adding a bcp entry with an empty url each return a non-zero code.
            Assert.Equal(0, (int)Reply(Call("addappaccess", "callback," + J(new { name = "crm", appid = "a1", secret = "s1" }), "callback("))["code"]);
            Assert.Equal("a1", (string)Reply(Call("appAccessInit", "callback", "callback("))["appinfo"][0]["appid"]);
            Assert.Equal(1017, (int)Reply(Call("editappaccess", "callback," + J(new { id = 9, name = "x" }), "callback("))["code"]);
            Assert.Equal(1001, (int)Reply(Call("addbcpinfo", "callback," + J(new { url = "" }), "callback("))["code"]);
            Call("addbcpinfo", "callback," + J(new { url = "http://bcp.example/1" }), "callback(");
            Assert.Equal("http://bcp.example/1", (string)Reply(Call("baidubcpInit", "callback", "callback("))["bcps"][0]["url"]);
            Call("infoAccessSaveSettings", "callback," + J(new[] { new { ic = "10.0.0.1", frequency = 5 } }), "callback(");
            Assert.Equal("10.0.0.1", (string)Reply(Call("infoAccessInit", "callback", "callback("))["blackic"][0]["ic"]);
            // The evaluation setting is stored through ServerFixture directly, and the page's init
            // must read it.
            Seed("/cmdServiceSettings/evaluation/save", new { isEnable = true, inviteType = "2", messageContent = "Rate us" });
            Assert.Equal("Rate us", (string)Reply(Call("evaluationServiceInit", "callback", "callback("))["messageContent"]);
        }

        [Fact]
        public void Blacklist_RefusesTheVisitorUntilRemoved_AndTheWordListsKeepTheirItems()
        {
            ServerFixture.Post("/visitor/send", new { visitorid = "vb", name = "Bad", text = "hi" });
            // Once blacklisted, vb's next send is refused (ok false); deleting by the id from this
            // reply lets vb send again.
            JToken added = Reply(Call("blackListPage", "callback," + J(new { visitorid = "vb", name = "Bad" }), "callback("));
            Assert.False((bool)ServerFixture.Post("/visitor/send", new { visitorid = "vb", text = "again" })["ok"]);
            Assert.Contains("\"vb\"", Call("GetBlackList", J(new { page = 1, size = 10, callback = "blackDone" }), "blackDone("));
            Call("delBlackList", "callback," + J(new { id = (int)added["data"]["id"] }), "callback(");
            Assert.True((bool)ServerFixture.Post("/visitor/send", new { visitorid = "vb", text = "back" })["ok"]);

            Call("addIpBlack", "callback," + J(new { ip = "1.2.3.4" }), "callback(");
            Call("antiBlockSaveUrls", "callback," + J(new[] { "http://a.example" }), "callback(");
            Assert.Contains("http://a.example", Call("antiBlockInit", "callback", "callback("));
            Call("sensitiveWordAdd", "callback," + J(new { word = "spam" }), "callback(");
            Assert.Contains("spam", Call("sensitiveWordGetList", "callback,\"{}\"", "callback("));
            Seed("/cmdServiceSettings/sensitivelog/add", new { type = "1", word = "spam" });
            // With a null callback no reply is logged, so the test polls the sensitive-word log
            // through Seed until it is empty.
            page.CallFromPage("JSInterface.ClearByType(" + J(new { type = "1" }) + ",null)");
            s.Ui.WaitFor(() => ((JArray)Seed("/cmdServiceSettings/sensitivelog/list", new { })["data"]).Count == 0, "log cleared");
        }

        [Fact]
        public void WorkingTimeWorkOrdersMenusFormsRulesAutoRepliesAndCrm_AreSavedAndReadBack()
        {
            Call("workingTimeSaveSettings", "callback," + J(new { start = "09:00", end = "17:00" }), "callback(");
            Assert.Equal("17:00", (string)Reply(Call("workingTimeInit", "callback", "callback("))["data"]["end"]);
            // The new type's id leads the saved order, so Refund must come first in the list.
            int refund = (int)Reply(Call("workOrderAddType", J(new { name = "Refund" }) + ",callback", "callback("))["data"]["id"];
            Call("workOrderSaveOrder", J(new[] { refund, 1, 2 }) + ",callback", "callback(");
            Assert.Equal("Refund", (string)Reply(Call("workOrderGetTypes", "callback", "callback("))["data"][0]["name"]);
            // the main window's work orders read the same list
            s.Page.CallFromPage("JSCSharp.workOrderGetTypes(callback)");
            Assert.Equal("Refund", (string)Reply(s.WaitScript("Refund", "callback("))["Data"][0]["name"]);
            // Resetting the order makes Complaint the first type.
            Assert.Equal("Complaint", (string)Reply(Call("workOrderResetOrder", "callback", "callback("))["data"][0]["name"]);
            Call("buffetmenuSaveSettings", "callback," + J(new[] { new { title = "Orders" } }) + ",\"add\"", "callback(");
            Assert.Contains("Orders", Call("buffetMenuLoadSettings", "callback,\"add\"", "callback("));
            Call("chatFormsSaveSettings", "callback," + J(new[] { new { field = "phone" } }) + ",1,\"addrow\"", "callback(");
            Assert.Contains("phone", Call("chatFormsLoadSettings", "callback,1,\"addrow\"", "callback("));
            // Operators start in the order 1, 2; after the sequence update 2 comes first.
            Assert.Equal(new[] { 1, 2 }, Reply(Call("distributionInit", "callback", "callback("))["data"].Select(o => (int)o["operatorid"]));
            Call("distributionUpdateOperatorSeq", "callback," + J(new[] { 2, 1 }), "callback(");
            Assert.Equal(2, (int)Reply(Call("distributionInit", "callback", "callback("))["data"][0]["operatorid"]);
            Call("sessionRulesSaveSettings", "callback," + J(new { minutes = 30 }), "callback(");
            Assert.Equal(30, (int)Reply(Call("sessionRulesInit", "callback", "callback("))["data"]["minutes"]);
            Call("autoReplySaveSettings", "callback," + J(new { welcome = "Hello!" }) + ",0,\"\"", "callback(");
            Assert.Contains("Hello!", Call("autoReplyLoadSettings", "callback,0,\"\"", "callback("));
            Assert.Contains("VIP", Call("crmAddTagGroup", J(new { name = "VIP" }), "crm.reply("));
        }

        [Fact]
        public void QuickReplies_AddedInSettings_AreFoundByTheMainPage_EditedSortedAndDeleted()
        {
            // Waits until the main page has received updateFastreply before touching quick
            // replies.
            s.WaitScript("updateFastreply");
            JToken added = Reply(Call("addFastReply", "callback," + J(new { title = "Ship", content = "Your parcel ships today.", catagoryid = "1" }), "callback("));
            string id = (string)added["replyId"];
            // The search term PARCEL must still find the lower-case "parcel" in the content.
            s.Page.CallFromPage("JSCSharp.searchFastreply(callback,\"PARCEL\")");
            Assert.Contains("Your parcel ships today.", s.WaitScript("parcel", "callback("));
            Call("editFastReply", "callback," + J(new { replyId = id, title = "Ship", content = "Ships tomorrow.", thumb = "", isVoice = "0", voicepath = "", voiceLength = "0", shortcut = "0" }), "callback(");
            Assert.Equal("Ships tomorrow.", FastReplyCacheManager.GetFastreplyItem(int.Parse(id)).content);
            // The swap reply maps each moved id to its position, and the edited reply's id must be
            // among them.
            Assert.NotNull(Reply(Call("swapSeqReply", "callback," + J(new { currId = id, targetId = "1" }), "callback("))["position"][id]);
            Call("deleteFastReply", "callback," + J(new { replyId = id }), "callback(");
            Assert.Null(FastReplyCacheManager.GetFastreplyItem(int.Parse(id)));
            // Deleting the same reply a second time answers with state 0.
            Assert.Equal(0, (int)Reply(Call("deleteFastReply", "callback," + J(new { replyId = id }), "callback("))["state"]);

            int gid = (int)Reply(Call("addFastreplyGroupItem", J(new { name = "Shipping" }) + ",callback", "callback("))["id"];
            Assert.Contains(FastReplyCacheManager.GetFastreplyGroupList(), g => g.name == "Shipping");
            Call("fastreplyDelGroups", "callback," + J(new { groupId = gid.ToString() }), "callback(");
            // The group leaves the cache only later, so the test polls instead of asserting at
            // once.
            s.Ui.WaitFor(() => !FastReplyCacheManager.GetFastreplyGroupList().Any(g => g.id == gid), "group deleted");

            // A group added through the settings page's group editor (type 0) reaches the server.
            Call("ModifyFastReplyGroupItem", J(new { type = 0, id = 0, name = "Returns", sortId = 3 }), "CacheMyFastReply(");
            Assert.Contains(FastReplyCacheManager.GetFastreplyGroupList(), g => g.name == "Returns");
        }

        [Fact]
        public void QuickReplies_ExportedToCsv_AndImportedBack()
        {
            s.WaitScript("updateFastreply");
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".csv");
            // Posted so the save dialog can be answered with the temp file; the export must
            // contain an existing reply's text.
            s.Ui.Post(() => page.CallFromPage("JSInterface.exportReply(callback,\"{}\")"));
            s.PickFile(file);
            s.Ui.WaitFor(() => page.ScriptLog.Any(x => x.StartsWith("callback(")), "exported");
            Assert.Contains("Thanks for waiting.", File.ReadAllText(file));

            // The quoted content holds a comma, which the import must keep inside one field.
            File.WriteAllText(file, "group,title,content\r\nGreetings,Morning,\"Good morning, welcome!\"\r\n");
            s.Ui.Post(() => page.CallFromPage("JSInterface.importReply(callback,\"{}\")"));
            s.PickFile(file);
            // The export's callback is still in the log, so the import is done at the second one;
            // the Greetings row must land in group 1.
            s.Ui.WaitFor(() => page.ScriptLog.Count(x => x.StartsWith("callback(")) == 2, "imported");
            Assert.Contains(FastReplyCacheManager.GetFastreplyList(), r => r.content == "Good morning, welcome!" && r.groupid == 1);
        }

        [Fact]
        public void CommonPhrases_AreReadFromTheServer()
        {
            Seed("/cmdServiceSettings/usualphrase/add", new { word = "Thank you" });
            Assert.Contains("Thank you", Call("BindUsualPhrase", "\"phrases\"", "phrases("));
        }

        [Fact]
        public void Operators_AddedInSettings_ReachTheOperatorCache_AndRolesAreKept()
        {
            // A new operator reaches SettingCacheManager; adding the same name again is answered
            // with an alert.
            Call("oprsAddOperator", J(new { operatorname = "op3", friendlyname = "Three", groupid = 2 }), "operatorSettigns.AddOperator(");
            Assert.Contains(SettingCacheManager.GetOperatorList(), o => o.operatorname == "op3");
            Assert.Contains("alert(", Call("oprsAddOperator", J(new { operatorname = "op3" }), "alert("));
            Assert.Contains("op3", Call("GetUsers", J(new { page = 1, size = 10 }) + ",\"usersDone\"", "usersDone("));
            Call("roleAddRole", J(new { name = "Supervisor", permission = 7 }), "rolesSettings.GetRoles(");
            Assert.Contains(SettingCacheManager.GetRoleList(), r => r.name == "Supervisor");
            Assert.Contains("Lead", Call("SaveRoleReg", J(new { name = "Lead" }) + ",\"roleDone\"", "roleDone("));
        }

        [Fact]
        public void BatchSend_ReachesTheVisitors_IsCounted_AndNeedsVisitors()
        {
            ServerFixture.Post("/visitor/send", new { visitorid = "vq1", name = "A", text = "hi" });
            ServerFixture.Post("/visitor/send", new { visitorid = "vq2", name = "B", text = "hi" });
            // Both visitors got a session by writing first; the batch message must reach vq2 and
            // the page shows a success toast.
            Call("SCN", J(new { visitorids = new[] { "vq1", "vq2" }, content = "Sale today" }) + ",\"done\"", "toastr.success(");
            Assert.Contains(ServerFixture.Get("/visitor/messages?visitorid=vq2")["messages"], m => (string)m["text"] == "Sale today");
            // Two deliveries are counted; sending batch 1 again raises the count to 4, and a batch
            // to an unknown visitor ends in an error toast.
            JToken stats = Reply(Call("BATCHsend_statistics", J(new { page = 1, size = 10 }) + ",\"stats\",\"\",1,10", "stats("));
            Assert.Equal(2, (int)stats["delivered"]);
            Call("BATCHsend_circular", J(new { id = 1 }) + ",\"again\",\"1\"", "again(");
            Assert.Equal(4, (int)Reply(Call("BATCHsend_statistics", J(new { page = 1, size = 10 }) + ",\"stats\",\"\",1,10", "stats("))["delivered"]);
            Call("SCN", J(new { visitorids = new[] { "nobody" }, content = "x" }) + ",\"done\"", "toastr.error(");
        }

        [Fact]
        public void DownloadSdk_SavesTheWebChatScript()
        {
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".js");
            // Posted so the save dialog can be answered; the saved script must contain the report
            // URL given in the call.
            s.Ui.Post(() => page.CallFromPage("JSInterface.downloadSDK(\"http://report.example\")"));
            s.PickFile(file);
            s.Ui.WaitFor(() => File.Exists(file) && File.ReadAllText(file).Contains("http://report.example"), "sdk saved");
        }
    }
}
