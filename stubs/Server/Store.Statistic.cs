// Stand-in for the vendor's HTTP server: the statistics dashboards (DataCache and
// StatisticManager). Every figure is counted from what the stand-in stores: the account's sessions
// and their messages, work orders, evaluations, and the operators' logins (a log kept here).
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace LandaTix.Server
{
    public partial class Store
    {
        class LoginEntry
        {
            public int AccountId, OperatorId;
            public string Sid, Name;
            public DateTime Login;
            public DateTime? Logout;
        }

        readonly List<LoginEntry> loginLog = new List<LoginEntry>();

        void LogLogin(OpSession s)
        {
            loginLog.Add(new LoginEntry { AccountId = s.AccountId, OperatorId = s.OperatorId, Sid = s.Sid, Name = (string)s.Operator["operatorname"], Login = s.LoginTime });
        }

        void LogLogout(OpSession s)
        {
            foreach (LoginEntry e in loginLog.Where(e => e.Sid == s.Sid && e.Logout == null)) e.Logout = DateTime.Now;
        }

        /// <summary>POST /Api/Statistic/{action} → {ErrorCode, Message, Data}: the figure asked for, counted now.</summary>
        public JObject Statistic(OpSession s, string action)
        {
            lock (gate)
            {
                int acc = s.AccountId;
                var sessions = chats.Values.Where(c => c.AccountId == acc).ToList();
                var messages = chatQ.Where(m => m.AccountId == acc).ToList();
                var orders = Arr("workorders").Where(w => (int?)w["accountid"] == acc).ToList();
                var operators = Arr("operators").Where(o => InAccount(o, acc)).ToList();
                Func<int, string> name = id => (string)operators.FirstOrDefault(o => (int?)o["id"] == id)?["operatorname"] ?? "";
                switch (action)
                {
                    case "getdialoguestatistic":
                        return Program.Ok(new JObject
                        {
                            ["sessions"] = sessions.Count,
                            ["visitormessages"] = messages.Count(m => (int)m.Model["msgtype"] == VisitorMsg),
                            ["operatormessages"] = messages.Count(m => (int)m.Model["msgtype"] == OperatorMsg)
                        });
                    case "getworkorderstatistic":
                        return Program.Ok(new JObject
                        {
                            ["total"] = orders.Count,
                            ["untreated"] = orders.Count(w => (int?)w["state"] == 0),
                            ["types"] = new JArray(orders.GroupBy(w => (int?)w["typeid"] ?? 0).Select(g => new JObject { ["typeid"] = g.Key, ["count"] = g.Count() }))
                        });
                    case "getoperatorworkorderstatistic":
                        return Program.Ok(new JArray(orders.GroupBy(w => (int?)w["owneroid"] ?? 0).Select(g => new JObject
                        {
                            ["operatorid"] = g.Key, ["operatorname"] = name(g.Key), ["total"] = g.Count(), ["untreated"] = g.Count(w => (int?)w["state"] == 0)
                        })));
                    case "getoperatorworkloadstatistic":
                        return Program.Ok(new JArray(operators.Select(o => (int)o["id"]).Select(id => new JObject
                        {
                            ["operatorid"] = id, ["operatorname"] = name(id),
                            ["sessions"] = sessions.Count(c => (int?)c.Item["currentoperatorid"] == id),
                            ["messages"] = messages.Count(m => m.FromOp == id && (int)m.Model["msgtype"] == OperatorMsg)
                        })));
                    case "getcommentstatistic":
                        return Program.Ok(new JObject
                        {
                            ["rated"] = new JArray(sessions.Where(c => ((int?)c.Item["evaluateid"] ?? -1) >= 0).GroupBy(c => (int)c.Item["evaluateid"]).Select(g => new JObject { ["evaluateid"] = g.Key, ["count"] = g.Count() })),
                            ["unrated"] = sessions.Count(c => ((int?)c.Item["evaluateid"] ?? -1) < 0)
                        });
                    case "getloginstatistic":
                    case "exportloginlog":
                        var logins = loginLog.Where(e => e.AccountId == acc).ToList();
                        if (action == "exportloginlog")
                            return Program.Ok(new JArray(logins.Select(e => new JObject { ["operatorid"] = e.OperatorId, ["operatorname"] = e.Name, ["logintime"] = Now(e.Login), ["logouttime"] = e.Logout == null ? "" : Now(e.Logout.Value) })));
                        return Program.Ok(new JArray(logins.GroupBy(e => e.OperatorId).Select(g => new JObject { ["operatorid"] = g.Key, ["operatorname"] = name(g.Key), ["logins"] = g.Count() })));
                    case "getonlinestatistic":
                        return Program.Ok(new JArray(loginLog.Where(e => e.AccountId == acc).GroupBy(e => e.OperatorId).Select(g => new JObject
                        {
                            ["operatorid"] = g.Key, ["operatorname"] = name(g.Key),
                            ["onlineseconds"] = (int)g.Sum(e => ((e.Logout ?? DateTime.Now) - e.Login).TotalSeconds)
                        })));
                    case "getstatisticpagedata":
                        return Program.Ok(new JObject { ["sessions"] = sessions.Count, ["messages"] = messages.Count, ["workorders"] = orders.Count, ["logins"] = loginLog.Count(e => e.AccountId == acc) });
                    case "getwebsiteaccountdata":
                        return Program.Ok(new JArray(sessions.GroupBy(c => (string)c.Item["sourceurl"] ?? "").Select(g => new JObject { ["website"] = g.Key, ["sessions"] = g.Count() })));
                }
                return null;
            }
        }
    }
}
