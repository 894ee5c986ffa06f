using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using LandaTix.Code.Common;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace JNotify
{
    /// <summary>
    /// 通知窗口: keeps the notifications the page hands over (each a JSON object with an "id"),
    /// read or unread. Its handle is made on the first open form's UI thread, so callers reach it
    /// with Invoke.
    /// </summary>
    public class frm_notify : Form
    {
        private static frm_notify _instance;
        private static readonly object _lock = new object();

        internal readonly List<JObject> Items = new List<JObject>();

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
        }

        /// <summary>
        /// 解析通知数据: one object or an array; an id already kept is replaced.
        /// </summary>
        public void ParseData(string json)
        {
            JToken token = JsonConvert.DeserializeObject<JToken>(json);
            IEnumerable<JObject> list = token is JArray ? ((JArray)token).OfType<JObject>() : token is JObject ? new[] { (JObject)token } : new JObject[0];
            foreach (JObject o in list)
            {
                Items.RemoveAll(x => CheckData.Check_String(x["id"]) == CheckData.Check_String(o["id"]));
                if (o["read"] == null)
                    o["read"] = false;
                Items.Add(o);
            }
        }

        /// <summary>
        /// 从本地数据库读取未读通知
        /// </summary>
        public void GetNotifyFromSqlite()
        {
            MySqlHelper hp = new MySqlHelper();
            foreach (var row in hp.Find<string>("select Data From Chat_Notify Where Sender={0} and IsRead=0", new Dictionary<string, object>() { { "Sender", LandaTix.Code.Config.AccountID } }))
                ParseData(row);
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
        }

        public static void ClearAllRecord()
        {
            frm_notify.GetInstance().Items.Clear();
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
        }
    }
}
