using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using LandaTix.Code.Common;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace JNotify
{
    /// <summary>
    /// 通知窗口: shows the notifications the page hands over and the sync fetches (each a JSON
    /// object with an "id"), an unread one marked ● in bold, and keeps them in the table
    /// Chat_Notify (MySqlHelper). Its handle is made on the first open form's UI thread, so callers
    /// reach it with Invoke.
    /// </summary>
    public class frm_notify : Form
    {
        private static frm_notify _instance;
        private static readonly object _lock = new object();

        internal readonly List<JObject> Items = new List<JObject>();
        private readonly ListView listView = new ListView { Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true };

        public static frm_notify GetInstance()
        {
            lock (_lock)
            {
                if (_instance == null || _instance.IsDisposed)
                {
                    Func<frm_notify> create = () => { var f = new frm_notify(); var h = f.Handle; return f; };
                    Form owner = Application.OpenForms.Count > 0 ? Application.OpenForms[0] : null;
                    _instance = owner != null && owner.InvokeRequired ? (frm_notify)owner.Invoke(create) : create();
                }
                return _instance;
            }
        }

        public frm_notify()
        {
            this.ShowInTaskbar = false;
            this.Text = "Notify";
            this.Size = new Size(520, 320);
            listView.Columns.Add("", 24);
            listView.Columns.Add("标题", 160);
            listView.Columns.Add("内容", 300);
            this.Controls.Add(listView);
        }

        /// <summary>
        /// 显示通知: one row a notification, an unread one marked.
        /// </summary>
        internal void ShowItems()
        {
            listView.Items.Clear();
            foreach (JObject o in Items)
            {
                bool read = CheckData.Check_Bool(o["read"]);
                ListViewItem row = new ListViewItem(new[] { read ? "" : "●", CheckData.Check_String(o["title"]), CheckData.Check_String(o["content"]) });
                if (!read)
                    row.Font = new Font(listView.Font, FontStyle.Bold);
                listView.Items.Add(row);
            }
        }

        /// <summary>
        /// 保存到 Chat_Notify: {0} in sql is the account, {1}.. the values given.
        /// </summary>
        internal static void Save(string sql, params object[] values)
        {
            Dictionary<string, object> param = new Dictionary<string, object>() { { "Sender", LandaTix.Code.Config.AccountID } };
            for (int i = 0; i < values.Length; i++)
                param["p" + i] = values[i];
            new MySqlHelper().Find<int>(sql, param);
        }

        /// <summary>
        /// 解析通知数据: one object or an array; an id already kept is replaced, and keeps its read mark
        /// when the notice comes without one.
        /// </summary>
        public void ParseData(string json)
        {
            JToken token = JsonConvert.DeserializeObject<JToken>(json);
            IEnumerable<JObject> list = token is JArray ? ((JArray)token).OfType<JObject>() : token is JObject ? new[] { (JObject)token } : new JObject[0];
            foreach (JObject o in list)
            {
                Items.RemoveAll(x => CheckData.Check_String(x["id"]) == CheckData.Check_String(o["id"]));
                if (o["read"] == null)
                    o["read"] = new MySqlHelper().Find<int>("select IsRead From Chat_Notify Where Sender={0} and ID={1}", new Dictionary<string, object>() { { "Sender", LandaTix.Code.Config.AccountID }, { "ID", CheckData.Check_String(o["id"]) } }).FirstOrDefault() == 1;
                Items.Add(o);
                Save("insert into Chat_Notify (Sender,ID,Data,IsRead) VALUES({0},{1},{2},{3}) on duplicate key update Data={2}, IsRead={3}", CheckData.Check_String(o["id"]), o.ToString(Formatting.None), CheckData.Check_Bool(o["read"]) ? 1 : 0);
            }
            ShowItems();
        }

        /// <summary>
        /// 从本地数据库读取未读通知: the window then shows the unread ones.
        /// </summary>
        public void GetNotifyFromSqlite()
        {
            MySqlHelper hp = new MySqlHelper();
            Items.Clear();
            foreach (var row in hp.Find<string>("select Data From Chat_Notify Where Sender={0} and IsRead=0", new Dictionary<string, object>() { { "Sender", LandaTix.Code.Config.AccountID } }))
                ParseData(row);
            ShowItems();
        }
    }

    /// <summary>
    /// 通知管理
    /// </summary>
    public static class FNotifyManager
    {
        public static void SetAllNotifyRead()
        {
            foreach (JObject o in frm_notify.GetInstance().Items)
                o["read"] = true;
            frm_notify.Save("update Chat_Notify set IsRead=1 Where Sender={0}");
            frm_notify.GetInstance().ShowItems();
        }

        public static void ClearAllRecord()
        {
            frm_notify.GetInstance().Items.Clear();
            frm_notify.Save("delete from Chat_Notify Where Sender={0}");
            frm_notify.GetInstance().ShowItems();
        }

        /// <summary>
        /// 标记单个已读: json is {"id":..} or the id itself.
        /// </summary>
        public static void SetSngleNotifyRead(string json)
        {
            string id = json;
            try
            {
                JToken t = JsonConvert.DeserializeObject<JToken>(json);
                id = t is JObject ? CheckData.Check_String(t["id"]) : CheckData.Check_String(((JValue)t).Value);
            }
            catch (Exception) { }
            foreach (JObject o in frm_notify.GetInstance().Items.Where(x => CheckData.Check_String(x["id"]) == id))
                o["read"] = true;
            frm_notify.Save("update Chat_Notify set IsRead=1 Where Sender={0} and ID={1}", id);
            frm_notify.GetInstance().ShowItems();
        }
    }
}
