// Stand-in for the vendor's HTTP server: the work orders (JSMain.StatsWorkOrders.cs through DataCache,
// JSMain.WorkOrderExport.cs through CommonEvents, JSMain.LocalSearch.cs/SynchCommonData.SynchWorkOrders, JSMain.UserMain.cs).
// The orders are data.json's "workorders" (WorkOrderItem fields, src/Models/WorkOrderItem.cs, and the
// account), their types the account's settings list "workordertype" (Store.Service.cs, data.json's
// "workordertypes" first); an order also keeps its customers, customer tags and private messages.
// The untreated count (Store.cs) counts the orders in state 0; a change tells the account's operators
// to fetch it again.
using System;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace LandaTix.Server
{
    public partial class Store
    {
        static readonly string[] WorkOrderFields = { "wonum", "accessway", "visitorid", "typeid", "title", "content", "contenttype",
            "assigngid", "assignoid", "owneroid", "ownergid", "ccoids", "ccgids", "level", "deadline", "hide", "attachment",
            "handleroid", "handlergid", "state", "reminder", "followids" };

        JObject WorkOrder(OpSession s, int id)
        {
            return Arr("workorders").FirstOrDefault(w => (int?)w["accountid"] == s.AccountId && (int?)w["id"] == id);
        }

        static void SetFields(JObject order, JToken body)
        {
            foreach (string f in WorkOrderFields)
                if (body is JObject && body[f] != null) order[f] = body[f].DeepClone();
        }

        static int[] Ids(JToken body)
        {
            return (Program.Str(body, "ids") ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToArray();
        }

        static int Int(JToken body, string name)
        {
            int v;
            return int.TryParse(Program.Str(body, name), out v) ? v : 0;
        }

        /// <summary>POST /Api/WxClient/GetWorkOrderList {VisitorId, OwnerOId, OwnerGId, State, PageIndex, PageSize} → {TotalCount, Data: the page, newest first}; a zero or missing filter takes all.</summary>
        public JObject WorkOrderList(OpSession s, JToken body)
        {
            lock (gate)
            {
                string vid = Program.Str(body, "VisitorId");
                int oid = Int(body, "OwnerOId"), gid = Int(body, "OwnerGId"), size = Int(body, "PageSize"), page = Math.Max(1, Int(body, "PageIndex"));
                string state = Program.Str(body, "State");
                var list = Arr("workorders").Where(w => (int?)w["accountid"] == s.AccountId
                        && (string.IsNullOrEmpty(vid) || (string)w["visitorid"] == vid)
                        && (oid == 0 || (int?)w["owneroid"] == oid) && (gid == 0 || (int?)w["ownergid"] == gid)
                        && (string.IsNullOrEmpty(state) || ((int?)w["state"] ?? 0).ToString() == state))
                    .OrderByDescending(w => (int)w["id"]).ToList();
                var shown = size > 0 ? list.Skip((page - 1) * size).Take(size) : list;
                return Program.Ok(new JObject { ["TotalCount"] = list.Count, ["Data"] = new JArray(shown.Select(w => w.DeepClone())) });
            }
        }

        /// <summary>POST /Api/WxClient/AddWorkOrder {title, …WorkOrderItem fields} → the new order (state 0, numbered, owned by the sender unless named).</summary>
        public JObject WorkOrderAdd(OpSession s, JToken body)
        {
            lock (gate)
            {
                if (string.IsNullOrWhiteSpace(Program.Str(body, "title"))) return Program.Fail("ErrorCode", ParamError, "title is required");
                int id = Arr("workorders").Select(w => (int?)w["id"] ?? 0).DefaultIfEmpty(0).Max() + 1;
                var order = new JObject { ["id"] = id, ["accountid"] = s.AccountId, ["wonum"] = "WO" + id.ToString("D6"), ["owneroid"] = s.OperatorId, ["state"] = 0, ["createtime"] = Now(DateTime.Now) };
                SetFields(order, body);
                ((JArray)data["workorders"]).Add(order);
                NoticeCounts(s.AccountId, 0, UntreatedWo);
                return Program.Ok(order.DeepClone());
            }
        }

        /// <summary>POST /Api/WxClient/EditWorkOrder {id, …fields} → the order as changed.</summary>
        public JObject WorkOrderEdit(OpSession s, JToken body)
        {
            lock (gate)
            {
                JObject order = WorkOrder(s, Int(body, "id"));
                if (order == null) return Program.Fail("ErrorCode", ParamError, "no such work order");
                SetFields(order, body);
                if (body["state"] != null && (int)order["state"] != 0) { order["handleroid"] = s.OperatorId; order["handletime"] = Now(DateTime.Now); }
                NoticeCounts(s.AccountId, 0, UntreatedWo);
                return Program.Ok(order.DeepClone());
            }
        }

        /// <summary>POST /Api/WxClient/BatchEditWorkOrder {ids: "1,2", …fields} → {Count} changed.</summary>
        public JObject WorkOrderBatchEdit(OpSession s, JToken body)
        {
            lock (gate)
            {
                var orders = Ids(body).Select(id => WorkOrder(s, id)).Where(w => w != null).ToList();
                foreach (var order in orders) SetFields(order, body);
                NoticeCounts(s.AccountId, 0, UntreatedWo);
                return Program.Ok(new JObject { ["Count"] = orders.Count });
            }
        }

        /// <summary>POST /Api/WxClient/BatchDelWorkOrder {ids: "1,2"} → {Count} deleted.</summary>
        public JObject WorkOrderBatchDel(OpSession s, JToken body)
        {
            lock (gate)
            {
                var orders = Ids(body).Select(id => WorkOrder(s, id)).Where(w => w != null).ToList();
                foreach (var order in orders) order.Remove();
                NoticeCounts(s.AccountId, 0, UntreatedWo);
                return Program.Ok(new JObject { ["Count"] = orders.Count });
            }
        }

        /// <summary>POST /Api/WxClient/GetWorkOrderOperators → the account's operators.</summary>
        public JArray WorkOrderOperators(OpSession s)
        {
            lock (gate)
                return new JArray(Arr("operators").Where(o => (int?)o["accountid"] == s.AccountId).Select(OperatorItem));
        }

        /// <summary>POST /Api/WxClient/GetWorkOrderTypes → the account's work-order types, the list the settings window keeps (Store.Service.cs).</summary>
        public JArray WorkOrderTypes(OpSession s)
        {
            lock (gate)
                return new JArray(SvcList(s, "workordertype").OrderBy(t => (int?)t["seq"] ?? 0).Select(t => t.DeepClone()));
        }

        /// <summary>POST /chat/api/Chat/GetWorkOrder {id} → {code, Data: the order} (JSMain.UserMain.cs, DataCache.工单详情).</summary>
        public JObject WorkOrderDetail(OpSession s, JToken body)
        {
            lock (gate)
            {
                JObject order = WorkOrder(s, Int(body, "id"));
                return order == null ? new JObject { ["code"] = ParamError, ["msg"] = "no such work order" } : new JObject { ["code"] = 0, ["Data"] = order.DeepClone() };
            }
        }

        /// <summary>POST /Api/WxClient/GetWorkOrderCustomer {StoreId, OrderId} and EditWorkOrderCustomer {…, CustomerId}: the order's customers (an edit adds one).</summary>
        public JObject WorkOrderCustomers(OpSession s, JToken body, bool add)
        {
            lock (gate)
            {
                JObject order = WorkOrder(s, Int(body, "OrderId"));
                if (order == null) return Program.Fail("ErrorCode", ParamError, "no such work order");
                JArray customers = order["customers"] as JArray ?? (JArray)(order["customers"] = new JArray());
                string cid = Program.Str(body, "CustomerId");
                if (add && !string.IsNullOrEmpty(cid) && !customers.Any(c => (string)c["customerid"] == cid))
                    customers.Add(new JObject { ["storeid"] = Program.Str(body, "StoreId"), ["customerid"] = cid });
                return Program.Ok(new JObject { ["OrderId"] = order["id"], ["Customers"] = customers.DeepClone() });
            }
        }

        /// <summary>POST /Api/WxClient/EditWorkOrderCustomerTags {id, tags} → the order with its customer tags.</summary>
        public JObject WorkOrderCustomerTags(OpSession s, JToken body)
        {
            lock (gate)
            {
                JObject order = WorkOrder(s, Int(body, "id"));
                if (order == null) return Program.Fail("ErrorCode", ParamError, "no such work order");
                order["customertags"] = Program.Str(body, "tags") ?? "";
                return Program.Ok(order.DeepClone());
            }
        }

        /// <summary>POST /Api/WxClient/AddWorkOrderMessage {id, content} → the private message kept on the order.</summary>
        public JObject WorkOrderAddMessage(OpSession s, JToken body)
        {
            lock (gate)
            {
                JObject order = WorkOrder(s, Int(body, "id"));
                string content = Program.Str(body, "content");
                if (order == null || string.IsNullOrWhiteSpace(content)) return Program.Fail("ErrorCode", ParamError, "work order and content are required");
                JArray messages = order["messages"] as JArray ?? (JArray)(order["messages"] = new JArray());
                var message = new JObject { ["id"] = messages.Count + 1, ["orderid"] = order["id"], ["content"] = content, ["msgtype"] = 11, ["private"] = 1, ["operatorid"] = s.OperatorId, ["createtime"] = Now(DateTime.Now) };
                messages.Add(message);
                return Program.Ok(message.DeepClone());
            }
        }

        /// <summary>POST /Api/WxClient/WorkOrderInit → {Types, Operators, UntreatedCount} (DataCache.初始化工单, the query page's start).</summary>
        public JObject WorkOrderInit(OpSession s)
        {
            return Program.Ok(new JObject { ["Types"] = WorkOrderTypes(s), ["Operators"] = WorkOrderOperators(s), ["UntreatedCount"] = UntreatedWorkOrderCount(s) });
        }
    }
}
