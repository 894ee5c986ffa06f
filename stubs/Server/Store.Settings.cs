// Stand-in for the vendor's HTTP server: the settings window (issue 11). System settings kept per
// account by code (SYS_TIME is the server's clock), and the logged-in operator's own account:
// password, phone and e-mail, which the next read and the next login see.
using System;
using System.Collections.Generic;
using System.Globalization;
using Newtonsoft.Json.Linq;

namespace LandaTix.Server
{
    public partial class Store
    {
        readonly Dictionary<string, string> systemSettings = new Dictionary<string, string>();

        /// <summary>POST /cmdSysSettings/getSystemSetting {code, name, section} → {code, message, body: the value} (JSSettingsController).</summary>
        public JObject SystemSetting(OpSession s, JToken body)
        {
            lock (gate)
            {
                string code = Program.Str(body, "code");
                if (string.IsNullOrEmpty(code)) return new JObject { ["code"] = ParamError, ["message"] = "code is required", ["body"] = null };
                string value;
                if (code == "SYS_TIME") value = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
                else if (!systemSettings.TryGetValue(s.AccountId + "/" + code, out value)) return new JObject { ["code"] = DataError, ["message"] = "no such setting", ["body"] = null };
                return new JObject { ["code"] = 0, ["message"] = "操作成功", ["body"] = value };
            }
        }

        /// <summary>POST /user/password/modify/complete {oldpassword, newpassword} → {code}: the old password must be the operator's.</summary>
        public JObject ModifyPassword(OpSession s, JToken body)
        {
            lock (gate)
            {
                string old = Program.Str(body, "oldpassword"), pwd = Program.Str(body, "newpassword");
                if (string.IsNullOrEmpty(pwd)) return new JObject { ["code"] = ParamError, ["error"] = "newpassword is required" };
                if (old != (string)s.Operator["password"]) return new JObject { ["code"] = PasswordError, ["error"] = "old password is wrong" };
                s.Operator["password"] = pwd;
                return new JObject { ["code"] = 0 };
            }
        }

        /// <summary>POST /user/phone|email/modify/complete {field: value} → {code}: the operator's phone or e-mail changed.</summary>
        public JObject ModifyContact(OpSession s, JToken body, string field)
        {
            lock (gate)
            {
                string value = Program.Str(body, field);
                if (string.IsNullOrEmpty(value)) return new JObject { ["code"] = ParamError, ["error"] = field + " is required" };
                s.Operator[field] = value;
                return new JObject { ["code"] = 0 };
            }
        }
    
        /// <summary>POST /weixin/bind {openid, …} → {code}: the operator's personal WeChat account bound.</summary>
        public JObject WeixinBind(OpSession s, JToken body)
        {
            lock (gate)
            {
                if (string.IsNullOrEmpty(Program.Str(body, "openid"))) return new JObject { ["code"] = ParamError, ["error"] = "openid is required" };
                s.Operator["weixin"] = body.DeepClone();
                return new JObject { ["code"] = 0 };
            }
        }

        /// <summary>POST /weixin/logout → {code}: the operator's WeChat account unbound (none bound is no error).</summary>
        public JObject WeixinLogout(OpSession s)
        {
            lock (gate)
            {
                s.Operator.Remove("weixin");
                return new JObject { ["code"] = 0 };
            }
        }
}
}
