// Stand-in for the vendor's HTTP server: the settings window. System settings kept per
// account by code (SYS_TIME is the server's clock), and the logged-in operator's own account:
// password, phone and e-mail (with the verification code it was sent), which the next read and the
// next login see.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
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

        /// <summary>POST /user/phone|email/modify/complete {field: value, code} → {code}: the operator's phone or e-mail changed, with the code SendCode made for the operator.</summary>
        public JObject ModifyContact(OpSession s, JToken body, string field)
        {
            lock (gate)
            {
                string value = Program.Str(body, field), sent;
                if (string.IsNullOrEmpty(value)) return new JObject { ["code"] = ParamError, ["error"] = field + " is required" };
                if (!smsCodes.TryGetValue(s.OperatorId, out sent) || Program.Str(body, "code") != sent) return new JObject { ["code"] = ParamError, ["error"] = "wrong verification code" };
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

        /// <summary>POST /user/password/reset {uid, newPassword} → {code, data: {uid}}: an operator of the account gets a new password.</summary>
        public JObject ResetPassword(OpSession s, JToken body)
        {
            lock (gate)
            {
                int uid = (int?)(body as JObject)?["uid"] ?? 0;
                string pwd = Program.Str(body, "newPassword");
                JObject op = Arr("operators").FirstOrDefault(o => (int?)o["id"] == uid && InAccount(o, s.AccountId));
                if (op == null || string.IsNullOrEmpty(pwd)) return new JObject { ["code"] = ParamError, ["error"] = "uid of this account and newPassword are required" };
                op["password"] = pwd;
                return new JObject { ["code"] = 0, ["data"] = new JObject { ["uid"] = uid } };
            }
        }

        /// <summary>POST /checkpassword {password} → {code, data: {operatorid}}: whether it is the operator's password.</summary>
        public JObject CheckPassword(OpSession s, JToken body)
        {
            lock (gate)
            {
                return Program.Str(body, "password") == (string)s.Operator["password"]
                    ? new JObject { ["code"] = 0, ["data"] = new JObject { ["operatorid"] = s.OperatorId } }
                    : new JObject { ["code"] = PasswordError, ["error"] = "wrong password" };
            }
        }

        /// <summary>POST /Profile/SetPasswordPolicy {…} → {ErroCode, Data: the account's policy}: the fields sent are kept.</summary>
        public JObject PasswordPolicy(OpSession s, JToken body)
        {
            lock (gate)
            {
                if (!(body is JObject) || !body.HasValues) return new JObject { ["ErroCode"] = ParamError, ["Data"] = null };
                JObject account = Account(s.AccountId);
                JObject policy = account["passwordpolicy"] as JObject ?? new JObject();
                policy.Merge(body);
                account["passwordpolicy"] = policy;
                return new JObject { ["ErroCode"] = 0, ["Data"] = policy };
            }
        }

        /// <summary>POST /user/set_profile {field: value, …} → {code, data: the operator}: the operator's own profile fields changed.</summary>
        public JObject SetProfile(OpSession s, JToken body)
        {
            lock (gate)
            {
                JObject b = body as JObject;
                if (b == null || !b.HasValues) return new JObject { ["code"] = ParamError, ["error"] = "no fields" };
                foreach (JProperty p in b.Properties().Where(p => p.Name != "id" && p.Name != "password" && p.Name != "accountid"))
                    s.Operator[p.Name] = p.Value;
                return new JObject { ["code"] = 0, ["data"] = OperatorItem(s.Operator) };
            }
        }

        /// <summary>POST /Setting/SetHeadPhoto {url} → {result, data: {avatar}}: the operator's avatar.</summary>
        public JObject SetHeadPhoto(OpSession s, JToken body)
        {
            lock (gate)
            {
                string url = Program.Str(body, "url");
                if (string.IsNullOrEmpty(url)) return new JObject { ["result"] = ParamError, ["data"] = null };
                s.Operator["avatar"] = url;
                return new JObject { ["result"] = 0, ["data"] = new JObject { ["avatar"] = url } };
            }
        }

        readonly Dictionary<int, string> smsCodes = new Dictionary<int, string>();

        /// <summary>POST /chatmobileapi/setting.ashx?action=GetCode {phone} → {ret}: a verification code made for the phone (there is no SMS here).</summary>
        public JObject SendCode(OpSession s, JToken body)
        {
            lock (gate)
            {
                if (string.IsNullOrEmpty(Program.Str(body, "phone"))) return new JObject { ["ret"] = ParamError };
                smsCodes[s.OperatorId] = new Random().Next(100000, 1000000).ToString(CultureInfo.InvariantCulture);
                return new JObject { ["ret"] = 0 };
            }
        }
}
}
