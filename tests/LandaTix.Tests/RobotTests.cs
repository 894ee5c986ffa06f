/*
 * Exercises the robot administration calls on JSCSharp and checks each answer by parsing its
 * callback line from the script log. Reply counts the callback lines before a call and then takes
 * the new line at that index, so an answer from an earlier call is never read again; Ask does the
 * same for robotTestAnswer lines. Js turns an object into JSON text and then into a JavaScript
 * string literal, while a string is only quoted, so raw JSON text can be passed too. Within each
 * test the steps run in order on shared stored data, and later assertions depend on changes made
 * by earlier steps.
 */
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace LandaTix.Tests
{
    /// <summary>
    /// The robot administration (JSMain.RobotDicts.cs, JSMain.RobotQAEdit.cs, the question,
    /// test and analysis pieces) against the server stand-in's stored keywords, Q&A and questions.
    /// </summary>
    [Collection("ui")]
    public class RobotTests : System.IDisposable
    {
        private readonly Session s = new Session();

        public void Dispose()
        {
            s.Dispose();
        }

        private static string Js(object o)
        {
            // A string is serialized once into a quoted literal. Any other object is first made
            // JSON text and then quoted, so new { id = "7" } reaches the script as
            // "{\"id\":\"7\"}".
            return JsonConvert.SerializeObject(o is string ? o : JsonConvert.SerializeObject(o));
        }

        private int Count(string start)
        {
            // Lines are counted by prefix, so a line that contains callback( somewhere other than
            // its start is not counted.
            return s.Page.ScriptLog.Count(l => l.StartsWith(start));
        }

        /// <summary>The call's callback reply: its first argument, read as JSON.</summary>
        private JObject Reply(string call)
        {
            int n = Count("callback(");
            s.Page.CallFromPage("JSCSharp." + call);
            s.Ui.WaitFor(() => Count("callback(") > n, call);
            // ElementAt(n) picks the first callback line written after the call. Substring(9,
            // Length - 10) drops "callback(" and ")", and the remaining argument list is parsed as
            // a JSON array.
            string line = s.Page.ScriptLog.Where(l => l.StartsWith("callback(")).ElementAt(n);
            JToken first = JArray.Parse("[" + line.Substring(9, line.Length - 10) + "]")[0];
            // Some calls answer with a JSON string and others with an object literal; both are
            // returned as a JObject.
            return first.Type == JTokenType.String ? JObject.Parse((string)first) : (JObject)first;
        }

        /// <summary>A test question; the robot's answer reaches the page as miconn.callfun('robotTestAnswer', …).</summary>
        private JObject Ask(string question)
        {
            const string start = "miconn.callfun('robotTestAnswer',";
            int n = Count(start);
            s.Page.CallFromPage("JSCSharp.robotTestSend(callback," + Js(new { question }) + ")");
            s.Ui.WaitFor(() => Count(start) > n, "robotTestAnswer");
            string line = s.Page.ScriptLog.Where(l => l.StartsWith(start)).ElementAt(n);
            // The answer object starts right after the prefix, and the line's last two characters
            // are dropped.
            return JObject.Parse(line.Substring(start.Length, line.Length - start.Length - 2));
        }

        [Fact]
        public void Keywords_AddFindEditDelete_EmptyWordRefused()
        {
            // Adding a keyword returns ErrorCode 0 and the new id. A search by its synonym finds
            // the keyword, and after the edit the new synonym box finds it too.
            JObject added = Reply("robotDictsAdd(" + Js(new { word = "parcel", synonyms = "package" }) + ",callback)");
            Assert.Equal(0, (int)added["ErrorCode"]);
            string id = (string)added["Data"]["id"];
            Assert.Equal("parcel", (string)Reply("robotDictsInit(" + Js(new { key = "package" }) + ",callback)")["Data"].Single()["word"]);
            Reply("robotDictsEdit(" + Js(new { id, word = "parcel", synonyms = "package,box" }) + ",callback)");
            Assert.Equal("parcel", (string)Reply("robotDictsInit(" + Js(new { key = "box" }) + ",callback)")["Data"].Single()["word"]);
            // Deleting reports 1 removed, and the search then returns an empty Data array. An
            // empty word is refused with ErrorCode 1001.
            Assert.Equal(1, (int)Reply("robotDictsDel(" + Js(new { id }) + ",callback)")["Data"]);
            Assert.Empty(Reply("robotDictsInit(" + Js(new { key = "parcel" }) + ",callback)")["Data"]);

            Assert.Equal(1001, (int)Reply("robotDictsAdd(" + Js(new { word = "" }) + ",callback)")["ErrorCode"]);
        }

        [Fact]
        public void QAndA_PageNamedCallsAndEvents_ChangeTheStoredQAndA()
        {
            // These calls take a path with query parameters. Their data field is JSON text, so it
            // is parsed again to read the id.
            JObject type = Reply("robotAddQAType(callback,\"/Api/Robot/AddQAType?name=Returns\")");
            Assert.True((bool)type["isSuccess"]);
            string typeid = (string)JObject.Parse((string)type["data"])["id"];
            JObject qa = Reply("robotAddQA(callback,\"/Api/Robot/AddQA?typeid=" + typeid + "&question=Return%20shoes&answer=Within%2030%20days\")");
            string qaid = (string)JObject.Parse((string)qa["data"])["id"];

            JObject list = Reply("robotGetQAList(callback," + Js(new { typeid }) + ")");
            Assert.Equal(1, (int)list["Data"]["RecordCount"]);
            Assert.Equal("Return shoes", (string)list["Data"]["data"][0]["question"]);
            // The status change to 0 shows in robotGetSingleQA, and the type's count reports its
            // one Q&A.
            Assert.True((bool)Reply("robotUpdateQAStatus(callback,\"/Api/Robot/UpdateQAStatus?id=" + qaid + "&status=0\")")["isSuccess"]);
            Assert.Equal(0, (int)Reply("robotGetSingleQA(callback," + Js(new { id = qaid }) + ")")["Data"]["status"]);
            Assert.Equal(1, (int)Reply("robotGetQATypes(callback,\"{}\")")["Data"].Single(t => (string)t["id"] == typeid)["count"]);

            // A type that still has Q&A is not deleted; once its Q&A is gone it is.
            Assert.False((bool)Reply("robotDelQAType(callback,\"/Api/Robot/DelQAType?id=" + typeid + "\")")["isSuccess"]);
            Assert.Equal(1, (int)Reply("robotBatchDelQA(callback," + Js(new { ids = new[] { qaid } }) + ")")["Data"]);
            Assert.True((bool)Reply("robotDelQAType(callback,\"/Api/Robot/DelQAType?id=" + typeid + "\")")["isSuccess"]);
        }

        [Fact]
        public void Questions_SimilarUnknownIgnoredUnsatisfied_ListedAndHandled()
        {
            // At first refund is only similar and an unknown question is not matched. Once the
            // similar entry is passed, refund is matched.
            Assert.True((bool)Ask("refund")["similar"]);
            Assert.False((bool)Ask("Where is your shop")["matched"]);

            JObject similar = Reply("robotGetSimilarQA(callback,\"/Api/Robot/GetSimilarQA\")");
            string similarid = (string)JArray.Parse((string)similar["data"]).Single()["id"];
            Assert.True((bool)Reply("robotSimilarPassQuickly(callback,\"/Api/Robot/SimilarPassQuickly?ids=" + similarid + "\")")["isSuccess"]);
            Assert.True((bool)Ask("refund")["matched"]);

            JObject unknown = Reply("robotUnknownInit(callback,\"{}\")");
            Assert.Equal("Where is your shop", (string)unknown["data"].Single()["question"]);
            Assert.Equal(1, (int)unknown["PageCount"]);
            // The bridge keeps the page: the next load asks for page 2, past the one there is.
            Assert.Empty(Reply("robotGetUnknownList(callback,\"{}\")")["data"]);
            // Updating the unknown question sets its status to 1. Turning it into an answer under
            // group 2 removes it from the unknown list, and the robot then answers with Online
            // only.
            Assert.True((bool)Reply("robotBatchUpdateUnknownQA(callback," + Js(new[] { (string)unknown["data"][0]["id"] }) + ")")["success"]);
            Assert.Equal(1, (int)Reply("robotUnknownInit(callback,\"{}\")")["data"][0]["status"]);
            JObject toAnswer = Reply("robotUnknownToAnswer(callback," + Js(new { QAGroupId = "2", QuestionText = "Where is your shop", ResAnswer = "Online only" }) + ")");
            Assert.True((bool)toAnswer["success"]);
            Assert.Equal(0, (int)Reply("robotUnknownInit(callback,\"{}\")")["RecordCount"]);
            Assert.Equal("Online only", (string)Ask("Where is your shop")["answer"]);

            // There are two ignored questions. The first delete succeeds and the same delete again
            // fails with a return_msg. Turning id 2 into an answer then leaves no ignored
            // questions.
            Assert.Equal(2, (int)Reply("robotIgnoreInit(callback,\"{}\")")["RecordCount"]);
            string del = "robotDelIngnoreQA(callback," + Js(new { QAGroupId = "2", question = "Do you ship to the moon" }) + ")";
            Assert.True((bool)Reply(del)["success"]);
            Assert.Equal("删除失败", (string)Reply(del)["return_msg"]);
            Assert.True((bool)Reply("robotIngnoreToAnswer(callback,\"/Api/Robot/IgnoreToAnswer?id=2&answer=No\")")["isSuccess"]);
            Assert.Equal(0, (int)Reply("robotIgnoreInit(callback,\"{}\")")["RecordCount"]);

            // Of three unsatisfied records, deleting ids 1 and 2 leaves one. Listing without a
            // PageNum fails.
            Assert.Equal(3, (int)Reply("robotUnsatisfyInit(callback,\"\")")["RecordCount"]);
            Assert.True((bool)Reply("robotBacthDelUnsatisfyQA(callback," + Js(new[] { "1", "2" }) + ")")["success"]);
            Assert.Equal(1, (int)Reply("robotGetUnsatisfyList(callback," + Js(new { PageNum = "1" }) + ")")["RecordCount"]);
            Assert.False((bool)Reply("robotGetUnsatisfyList(callback,\"{}\")")["success"]);
        }

        [Fact]
        public void SettingsAndTestChat_LoadSaveAndAnswerFromTheStoredQAndA()
        {
            Assert.Contains("I am Landa Bot", (string)Reply("robotGreetInit(callback)")["data"]);
            // Basis info counts two Q&A. A setting saved by name and value reads back as 5, while
            // an entry without a name is refused with data false.
            Assert.Equal(2, (int)JObject.Parse((string)Reply("robotBasisInit(callback)")["data"])["qacount"]);
            Assert.True((bool)Reply("saveIntelligentSettingsWithCallback(callback," + Js(new[] { new { name = "transferafter", value = "5" } }) + ")")["data"]);
            Assert.Equal("5", (string)Reply("robotIntelligentInit(callback)")["data"]["transferafter"]);
            Assert.False((bool)Reply("saveIntelligentSettingsWithCallback(callback," + Js(new[] { new { value = "x" } }) + ")")["data"]);

            // The keyword's synonym reads as the keyword: "money back" finds the refund Q&A.
            JObject answer = Ask("How do I get a money back");
            Assert.Equal("Open your order and press Refund.", (string)answer["answer"]);
            // The test chat reports group 1 named After-sales. A question with no match gets the
            // fallback answer.
            JObject init = Reply("robotTestInit(callback)");
            Assert.Equal("1", (string)init["groupValue"]);
            Assert.Equal("After-sales", (string)init["groupName"]);
            Assert.Equal("Sorry, I did not understand. An operator will help you.", (string)Ask("Sing a song")["answer"]);
        }

        [Fact]
        public void Analysis_ListsByTypeAndSessionRecords()
        {
            // Two questions are asked first so the analysis has data to list.
            Ask("When will my parcel arrive");
            Ask("Where is your shop");

            JObject top = Reply("robotGetAnalysisInit(callback," + Js(new { Type = "TopHit" }) + ")");
            Assert.True((bool)top["commitResult"]);
            Assert.Equal("When will my parcel arrive", (string)top["data"].Single()["Question"]);
            // The single top hit carries eight DateOption entries, and the first BugQuestion entry
            // reports a count of 2.
            Assert.Equal(8, top["data"][0]["DateOption"].Count());
            JToken bug = Reply("robotGetAnalysisInit(callback," + Js(new { Type = "BugQuestion" }) + ")")["data"];
            Assert.Equal(2, (int)bug[0]["Count"]);
            Assert.Equal("test", (string)Reply("robotGetAnalysisOther(callback,\"\")")["data"].Single()["Entry"]);

            // The SeekAnswer records list one account, admin, and one session of four items. One
            // of these items is the visitor's question, which is not marked as a robot message.
            JObject records = Reply("robotGetSessionRecord(callback," + Js(new { Type = "SeekAnswer" }) + ")");
            Assert.Equal("admin", (string)records["accountData"].Single()["AccountName"]);
            Assert.Equal(4, records["data"].Single()["data"].Count());
            Assert.Contains(records["data"][0]["data"], i => (string)i["content"] == "Where is your shop" && !(bool)i["isrobot"]);
        }
    }
}
