// Stand-in for the vendor's HTTP server: the robot (chatbot) administration under /Api/Robot/
// (JSMain.RobotDicts.cs's robot events, JSMain.RobotQAEdit.cs's page-named calls, JSMain.IgnoreQuestion.cs,
// JSMain.UnknownQuestion.cs, JSMain.UnstatisfyQuestion.cs, JSMain.RobotTest.cs, JSMain.Analysis.cs).
// Keywords, Q&A types, Q&A, ignored and unsatisfied questions and the settings start from data.json
// (robot*). The test chat answers from the stored Q&A (keywords' synonyms read as their word) and keeps
// what it was asked: the questions it could not answer, the ones it answered by part of a Q&A's text
// (similar questions), each Q&A's hits, and the session records the analysis reads.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace LandaTix.Server
{
    public partial class Store
    {
        /// <summary>/Api/Robot/{action}: {ErrorCode, Message, Data}; a GET's query stands for its body. Unknown actions: null (404).</summary>
        public JObject Robot(OpSession s, string action, JToken body, NameValueCollection query)
        {
            if (body == null)
            {
                var q = new JObject();
                foreach (string k in query.AllKeys.Where(k => k != null)) q[k] = query[k];
                body = q;
            }
            lock (gate)
            {
                try
                {
                    JToken data = RobotAction(s, action, body as JObject ?? new JObject(), body);
                    return data == null ? null : Program.Ok(data);
                }
                catch (Exception ex) when (ex is ArgumentException || ex is FormatException)
                {
                    return Program.Fail("ErrorCode", ParamError, ex.Message);
                }
            }
        }

        JToken RobotAction(OpSession s, string action, JObject b, JToken body)
        {
            string key = Program.Str(b, "key") ?? "";
            switch (action)
            {
                // keywords (robotDicts*)
                case "getdicts": return new JArray(Mine("robotdicts", s).Where(d => Has(d["word"], key) || Has(d["synonyms"], key)));
                case "adddict": return Add("robotdicts", s, new JObject { ["word"] = Required(b, "word"), ["synonyms"] = Program.Str(b, "synonyms") ?? "" });
                case "editdict":
                    {
                        JObject d = Find("robotdicts", s, Program.Str(b, "id"));
                        d["word"] = Required(b, "word");
                        d["synonyms"] = Program.Str(b, "synonyms") ?? "";
                        return d;
                    }
                case "deldict": return Delete("robotdicts", s, b);

                // Q&A types
                case "getqatypes": return Types(s);
                case "addqatype": return Add("robotqatypes", s, new JObject { ["name"] = Required(b, "name") });
                case "updateqatype":
                    {
                        JObject t = Find("robotqatypes", s, Program.Str(b, "id"));
                        t["name"] = Required(b, "name");
                        return t;
                    }
                case "delqatype":
                    {
                        JObject t = Find("robotqatypes", s, Program.Str(b, "id"));
                        if (Mine("robotqas", s).Any(q => (string)q["typeid"] == (string)t["id"])) throw new ArgumentException("the type still has Q&A");
                        t.Remove();
                        return t;
                    }

                // Q&A
                case "getqalist":
                    {
                        string typeid = Program.Str(b, "typeid");
                        return RobotPage(Mine("robotqas", s).Where(q => (typeid == null || (string)q["typeid"] == typeid) && (Has(q["question"], key) || Has(q["answer"], key))), b);
                    }
                case "getsingleqa": return Find("robotqas", s, Program.Str(b, "id"));
                case "getsingleqainit": return new JObject { ["types"] = Types(s), ["qa"] = Program.Str(b, "id") == null ? null : Find("robotqas", s, Program.Str(b, "id")) };
                case "manyinit": return new JObject { ["types"] = Types(s), ["count"] = Mine("robotqas", s).Count() };
                case "addqa": return AddQA(s, Program.Str(b, "typeid"), Required(b, "question"), Required(b, "answer"));
                case "updateqa":
                    {
                        JObject q = Find("robotqas", s, Program.Str(b, "id"));
                        if (Program.Str(b, "question") != null) q["question"] = Required(b, "question");
                        if (Program.Str(b, "answer") != null) q["answer"] = Required(b, "answer");
                        if (Program.Str(b, "typeid") != null) q["typeid"] = Find("robotqatypes", s, Program.Str(b, "typeid"))["id"];
                        return q;
                    }
                case "updateqastatus":
                    {
                        JObject q = Find("robotqas", s, Program.Str(b, "id"));
                        q["status"] = int.Parse(Required(b, "status"));
                        return q;
                    }
                case "delqa":
                case "batchdelqa": return Delete("robotqas", s, b);
                case "batchupdateqa":
                    {
                        var list = Ids(b).Select(id => Find("robotqas", s, id)).ToList();
                        string typeid = Program.Str(b, "typeid"), status = Program.Str(b, "status");
                        foreach (JObject q in list)
                        {
                            if (typeid != null) q["typeid"] = Find("robotqatypes", s, typeid)["id"];
                            if (status != null) q["status"] = int.Parse(status);
                        }
                        return list.Count;
                    }

                // similar questions: the test chat's questions answered by part of a Q&A's text
                case "getsimilarqa":
                    {
                        string qaid = Program.Str(b, "qaid");
                        return new JArray(Mine("robotsimilar", s).Where(q => qaid == null || (string)q["qaid"] == qaid));
                    }
                case "batchupdatesimilarqa": return Similar(s, b, int.Parse(Required(b, "status")));
                case "similarpassquickly": return Similar(s, b, 1);
                case "similartoanswer":
                    {
                        JObject q = Find("robotsimilar", s, Program.Str(b, "id"));
                        JObject qa = AddQA(s, Program.Str(b, "typeid"), (string)q["question"], Required(b, "answer"));
                        q.Remove();
                        return qa;
                    }
                case "ignoretoanswer":
                    {
                        JObject q = Find("robotignored", s, Program.Str(b, "id"));
                        JObject qa = AddQA(s, Program.Str(b, "typeid") ?? (string)q["groupid"], (string)q["question"], Required(b, "answer"));
                        q.Remove();
                        return qa;
                    }

                // unknown, ignored and unsatisfied questions
                case "getunknownlist": return RobotPage(Mine("robotunknown", s).Where(q => Has(q["question"], key)).OrderByDescending(q => (int)q["count"]), b);
                case "batchupdateunknown":
                    {
                        var list = Ids(b).Select(id => Find("robotunknown", s, id)).ToList();
                        foreach (JObject q in list) q["status"] = 1;
                        return list.Count;
                    }
                case "unknowntoanswer":
                    {
                        JObject qa = AddQA(s, Program.Str(b, "QAGroupId"), Required(b, "question"), Required(b, "answer"));
                        foreach (JObject q in Mine("robotunknown", s).Where(q => (string)q["question"] == (string)qa["question"]).ToList()) q.Remove();
                        return qa;
                    }
                case "getignorelist": return RobotPage(Mine("robotignored", s).Where(q => Has(q["question"], key)), b);
                case "delignore":
                    {
                        var list = Mine("robotignored", s).Where(q => (string)q["groupid"] == Program.Str(b, "QAGroupId") && (string)q["question"] == Program.Str(b, "question")).ToList();
                        if (list.Count == 0) throw new ArgumentException("no such ignored question");
                        list.ForEach(q => q.Remove());
                        return list.Count;
                    }
                case "getunsatisfylist": return RobotPage(Mine("robotunsatisfied", s), b);
                case "delunsatisfy": return Delete("robotunsatisfied", s, b);

                // greeting, basis and intelligent settings
                case "greetinit": return new JObject { ["userid"] = Program.Str(b, "userid"), ["robotname"] = Account(s.AccountId)["robotname"], ["greeting"] = RobotSettings(s)["greeting"] };
                case "basisinit":
                    {
                        JObject a = Account(s.AccountId);
                        return new JObject
                        {
                            ["robotid"] = a["robotid"], ["robotname"] = a["robotname"], ["robotsignature"] = a["robotsignature"], ["robotavatar"] = a["robotavatar"],
                            ["typecount"] = Mine("robotqatypes", s).Count(), ["qacount"] = Mine("robotqas", s).Count(), ["dictcount"] = Mine("robotdicts", s).Count()
                        };
                    }
                case "getintelligentsettings": return RobotSettings(s)["intelligent"];
                case "saveintelligentsettings":
                    {
                        JArray list = body as JArray;
                        if (list == null) throw new ArgumentException("a [{name, value}] list is required");
                        JObject settings = (JObject)RobotSettings(s)["intelligent"];
                        foreach (JToken item in list) settings[Required(item as JObject, "name")] = Program.Str(item, "value") ?? "";
                        return settings;
                    }

                // test chat and analysis
                case "test": return RobotTest(s, Required(b, "question").Trim());
                case "getanalysis": return Analysis(s, Required(b, "Type"));
                case "getanalysisaccessentry":
                    return new JArray(Mine("robotsessions", s).GroupBy(r => (string)r["Entry"]).Select(g => new JObject { ["Entry"] = g.Key, ["Count"] = g.Count() }));
                case "getanalysissessions":
                    {
                        string type = Required(b, "Type"), question = Program.Str(b, "Question") ?? "";
                        return RobotPage(Mine("robotsessions", s).Where(r => r["SessionItemList"].Any(i => type == "SeekAnswer" ? (bool?)i["Unknown"] == true : Has(i["Content"], question))), b);
                    }
            }
            return null;
        }

        IEnumerable<JObject> Mine(string name, OpSession s)
        {
            return Arr(name).Where(o => InAccount(o, s.AccountId));
        }

        JObject Add(string name, OpSession s, JObject item)
        {
            item["id"] = Arr(name).Select(o => (int?)o["id"] ?? 0).DefaultIfEmpty(0).Max() + 1;
            item["accountid"] = s.AccountId;
            ((JArray)data[name]).Add(item);
            return item;
        }

        JObject Find(string name, OpSession s, string id)
        {
            JObject found = Mine(name, s).FirstOrDefault(o => (string)o["id"] == id);
            if (found == null) throw new ArgumentException(name + " " + id + " not found");
            return found;
        }

        static string Required(JObject b, string name)
        {
            string v = Program.Str(b, name);
            if (string.IsNullOrWhiteSpace(v)) throw new ArgumentException(name + " is required");
            return v;
        }

        /// <summary>The ids sent: {ids:[...]}, {ids:"1,2"} or {id}.</summary>
        static List<string> Ids(JObject b)
        {
            JArray arr = b["ids"] as JArray;
            if (arr != null) return arr.Select(t => t.ToString()).ToList();
            return (Program.Str(b, "ids") ?? Required(b, "id")).Split(',').Select(t => t.Trim()).ToList();
        }

        int Delete(string name, OpSession s, JObject b)
        {
            var list = Ids(b).Select(id => Find(name, s, id)).ToList();
            list.ForEach(o => o.Remove());
            return list.Count;
        }

        /// <summary>{PageNum, PageSize (20)} → {data, RecordCount, PageCount, PageSize}.</summary>
        static JObject RobotPage(IEnumerable<JObject> all, JObject b)
        {
            int size, num = 1;
            if (!int.TryParse(Program.Str(b, "PageSize"), out size) || size <= 0) size = 20;
            if (Program.Str(b, "PageNum") != null && !int.TryParse(Program.Str(b, "PageNum"), out num)) throw new ArgumentException("PageNum is not a number");
            var list = all.ToList();
            return new JObject
            {
                ["data"] = new JArray(list.Skip((num - 1) * size).Take(size)),
                ["RecordCount"] = list.Count, ["PageCount"] = (list.Count + size - 1) / size, ["PageSize"] = size
            };
        }

        JArray Types(OpSession s)
        {
            return new JArray(Mine("robotqatypes", s).Select(t =>
            {
                var c = (JObject)t.DeepClone();
                c["count"] = Mine("robotqas", s).Count(q => (string)q["typeid"] == (string)t["id"]);
                return c;
            }));
        }

        JObject AddQA(OpSession s, string typeid, string question, string answer)
        {
            JObject type = Find("robotqatypes", s, typeid);
            return Add("robotqas", s, new JObject { ["typeid"] = type["id"], ["question"] = question, ["answer"] = answer, ["status"] = 1, ["similar"] = new JArray(), ["hits"] = 0 });
        }

        /// <summary>Status 1 takes the similar questions into their Q&A, 2 moves them to the ignored ones.</summary>
        int Similar(OpSession s, JObject b, int status)
        {
            if (status != 1 && status != 2) throw new ArgumentException("status is 1 (pass) or 2 (ignore)");
            var list = Ids(b).Select(id => Find("robotsimilar", s, id)).ToList();
            foreach (JObject q in list)
            {
                JObject qa = Find("robotqas", s, (string)q["qaid"]);
                if (status == 1) ((JArray)qa["similar"]).Add(q["question"]);
                else Add("robotignored", s, new JObject { ["groupid"] = qa["typeid"], ["question"] = q["question"], ["time"] = Now(DateTime.Now) });
                q.Remove();
            }
            return list.Count;
        }

        JObject RobotSettings(OpSession s)
        {
            return Mine("robotsettings", s).FirstOrDefault() ?? Add("robotsettings", s, new JObject { ["greeting"] = "", ["intelligent"] = new JObject() });
        }

        /// <summary>The text with each keyword's synonyms read as the keyword, for comparing questions.</summary>
        string Normal(OpSession s, string text)
        {
            foreach (JObject d in Mine("robotdicts", s))
                foreach (string syn in ((string)d["synonyms"] ?? "").Split(',').Select(t => t.Trim()).Where(t => t.Length > 0))
                    text = text.Replace(syn, (string)d["word"]);
            return text.Trim().ToLowerInvariant();
        }

        /// <summary>The enabled Q&A whose question (or a passed similar one) is the question, else one holding it or held by it.</summary>
        JObject RobotTest(OpSession s, string question)
        {
            string nq = Normal(s, question);
            var qas = Mine("robotqas", s).Where(q => (int?)q["status"] != 0).ToList();
            JObject hit = qas.FirstOrDefault(q => Normal(s, (string)q["question"]) == nq || q["similar"].Any(t => Normal(s, (string)t) == nq));
            bool similar = false;
            if (hit == null)
            {
                hit = qas.FirstOrDefault(q => Normal(s, (string)q["question"]).Contains(nq) || nq.Contains(Normal(s, (string)q["question"])));
                similar = hit != null;
            }
            if (similar && !Mine("robotsimilar", s).Any(q => (string)q["question"] == question))
                Add("robotsimilar", s, new JObject { ["qaid"] = hit["id"], ["question"] = question, ["status"] = 0 });
            if (hit == null)
            {
                JObject u = Mine("robotunknown", s).FirstOrDefault(q => (string)q["question"] == question)
                    ?? Add("robotunknown", s, new JObject { ["question"] = question, ["count"] = 0, ["status"] = 0 });
                u["count"] = (int)u["count"] + 1;
                u["time"] = Now(DateTime.Now);
            }
            else hit["hits"] = ((int?)hit["hits"] ?? 0) + 1;
            JObject type = hit == null ? null : Mine("robotqatypes", s).FirstOrDefault(t => (string)t["id"] == (string)hit["typeid"]);
            string answer = hit != null ? (string)hit["answer"] : (string)RobotSettings(s)["intelligent"]["unknownreply"] ?? "";

            // the operator's test chat of the day is a session record
            string day = DateTime.Now.ToString("yyyy-MM-dd"), name = (string)s.Operator["operatorname"];
            JObject record = Mine("robotsessions", s).FirstOrDefault(r => (int)r["operatorid"] == s.OperatorId && ((string)r["JoinInTime"]).StartsWith(day))
                ?? Add("robotsessions", s, new JObject
                {
                    ["operatorid"] = s.OperatorId, ["Entry"] = "test", ["AccountName"] = name,
                    ["JoinInName"] = (string)s.Operator["friendlyname"] ?? name, ["JoinInTime"] = Now(DateTime.Now), ["SessionItemList"] = new JArray()
                });
            var items = (JArray)record["SessionItemList"];
            items.Add(new JObject { ["CreateTime"] = Now(DateTime.Now), ["NickName"] = name, ["Content"] = question, ["IsRobot"] = false, ["Unknown"] = hit == null });
            items.Add(new JObject { ["CreateTime"] = Now(DateTime.Now), ["NickName"] = (string)Account(s.AccountId)["robotname"], ["Content"] = answer, ["IsRobot"] = true });

            return new JObject
            {
                ["success"] = true, ["matched"] = hit != null, ["similar"] = similar, ["question"] = question, ["answer"] = answer,
                ["groupValue"] = hit?["typeid"], ["groupName"] = type?["name"]
            };
        }

        /// <summary>SeekAnswer: the unanswered questions; BugQuestion: the unsatisfied ones; TopHit: the Q&A hit most. Each {Question, Count}, most first.</summary>
        JArray Analysis(OpSession s, string type)
        {
            IEnumerable<JObject> list;
            switch (type)
            {
                case "SeekAnswer": list = Mine("robotunknown", s).Select(q => Counted(q["question"], (int)q["count"])); break;
                case "BugQuestion": list = Mine("robotunsatisfied", s).GroupBy(q => (string)q["question"]).Select(g => Counted(g.Key, g.Count())); break;
                case "TopHit": list = Mine("robotqas", s).Where(q => (int?)q["hits"] > 0).Select(q => Counted(q["question"], (int)q["hits"])); break;
                default: throw new ArgumentException("Type is SeekAnswer, BugQuestion or TopHit");
            }
            return new JArray(list.OrderByDescending(q => (int)q["Count"]));
        }

        static JObject Counted(JToken question, int count)
        {
            return new JObject { ["Question"] = question, ["Count"] = count };
        }
    }
}
