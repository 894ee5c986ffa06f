// Stand-in for the vendor's server and, behind it, the channel platforms:
// WeChat official accounts (/mpapi/*), mini-programs (/TelsaRenPhoto/*, /api/weapp/*,
// /DomainAction_thirdPartyQuery), Douyin (/api/douyin/*), Weibo and WeCom (/api/channel/*), WeChat
// customer service (/api/WxKeFu/*), the enterprise and reception pages (/api/enterprise/*, /api/web/*)
// and the quick-reply groups (/api/cache/*). Each request names a channel, a verb and a kind of item
// ("wechatAddTag": wechat, add, tag); the account's items of each channel and kind are kept here
// (first ones below) and listed, added, changed and deleted as asked. A mass message is delivered to
// the channel's stored fans (their "messages"); a scan (POST /visitor/scan) is logged on its QR code; a
// customer-service QR code's address (GET /h5/qrcode/{id}) answers the PNG of its content.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace LandaTix.Server
{
    public partial class Store
    {
        readonly Dictionary<string, JArray> channelItems = new Dictionary<string, JArray>();

        /// <summary>The stand-in's own address, http://127.0.0.1:PORT (Program.Main), that the addresses it hands out start with.</summary>
        public string Origin;

        static readonly string[] ChannelPrefixes = { "wechat", "weapp", "wework", "weibo", "wxkefu", "dy", "enterprise", "web", "cache" };

        // verb → operation, longest first
        static readonly string[][] ChannelVerbs =
        {
            new[] { "addorupdate", "save" }, new[] { "batchupdate", "batch" }, new[] { "batchupd", "batch" }, new[] { "update", "upd" }, new[] { "delete", "del" }, new[] { "unbind", "del" }, new[] { "create", "add" },
            new[] { "fetch", "list" }, new[] { "query", "list" }, new[] { "export", "list" }, new[] { "load", "list" }, new[] { "bind", "add" },
            new[] { "edit", "upd" }, new[] { "mark", "upd" }, new[] { "move", "batch" }, new[] { "sync", "add" }, new[] { "get", "list" },
            new[] { "add", "add" }, new[] { "upd", "upd" }, new[] { "del", "del" },
            new[] { "save", "save" }, new[] { "up", "upd" }
        };

        // a kind's other names
        static readonly Dictionary<string, string> ChannelKinds = new Dictionary<string, string>
        {
            [""] = "account", ["list"] = "account", ["appid"] = "account", ["weapp"] = "account", ["kfacounttemp"] = "account", ["open"] = "account",
            ["groups"] = "group", ["mediagroup"] = "group", ["tags"] = "tag", ["wxtag"] = "fans", ["fan"] = "fans", ["fanspaging"] = "fans",
            ["fandetail"] = "fans", ["faninfo"] = "fans", ["fanremark"] = "fans", ["imgmediapaging"] = "media", ["kw"] = "keyword",
            ["keywordsreply"] = "keyword", ["keywordreply"] = "keyword", ["massdetail"] = "mass", ["masssend"] = "mass", ["bathsend"] = "mass",
            ["pushsend"] = "push", ["autoreplyrule"] = "rule", ["kefutuiagent"] = "custom", ["kefuid"] = "custom", ["qrcodegrouplog"] = "qrcodelog",
            ["qrcodegroup"] = "qrcode", ["videolist"] = "video", ["commentlist"] = "comment", ["cardlist"] = "card", ["posttemplate"] = "postertemplate",
            ["invitechat"] = "invite", ["wechatgroups"] = "group", ["imgmedia"] = "media", ["statusesmentions"] = "mention",
            ["commentsmentions"] = "comment", ["commentsshow"] = "comment", ["sitepage"] = "site", ["receivecpts"] = "receivecpt"
        };

        // names that are neither verb nor kind first: operation and kind
        static readonly Dictionary<string, string[]> ChannelNames = new Dictionary<string, string[]>
        {
            ["commentscreate"] = new[] { "add", "comment" }, ["commentsreply"] = new[] { "add", "comment" }, ["record"] = new[] { "list", "record" },
            ["settingsbind"] = new[] { "add", "account" }, ["fastinvitechat"] = new[] { "add", "invite" }, ["imgmediaready"] = new[] { "list", "group" },
            ["markasreply"] = new[] { "upd", "comment" }, ["previewsend"] = new[] { "add", "preview" }, ["fans"] = new[] { "list", "fans" }
        };

        // the account's first items of each channel and kind
        static JArray ChannelSeed(string key)
        {
            switch (key)
            {
                case "wechat_account": return JArray.Parse("[{'id':1,'appid':'wx100','code':'wx100','name':'LandaTix 服务号','open':1,'menus':[]}]");
                case "wechat_fans": return JArray.Parse("[{'id':1,'openid':'o-wx-1','nickname':'Alice','tags':[1],'remark':'','messages':[]},{'id':2,'openid':'o-wx-2','nickname':'Bob','tags':[2],'remark':'','messages':[]},{'id':3,'openid':'o-wx-3','nickname':'Carol','tags':[1],'remark':'','messages':[]}]");
                case "wechat_tag": return JArray.Parse("[{'id':1,'name':'VIP'},{'id':2,'name':'New'}]");
                case "wechat_group": return JArray.Parse("[{'id':1,'name':'默认分组'}]");
                case "wechat_media": return JArray.Parse("[{'id':1,'media_type':1,'title':'banner.png','url':'/files/banner.png','groupid':1},{'id':2,'media_type':2,'title':'hello.amr','url':'/files/hello.amr','groupid':1}]");
                case "wechat_article": return JArray.Parse("[{'id':1,'title':'Spring sale','digest':'Up to 50% off','groupid':1}]");
                case "wechat_poster": return JArray.Parse("[{'id':1,'title':'Invite a friend','groupid':1}]");
                case "wechat_template": return JArray.Parse("[{'id':1,'template_id':'TM0001','title':'Order shipped','content':'{{first.DATA}} {{keyword1.DATA}}'}]");
                case "wechat_rule": return JArray.Parse("[{'id':1,'keyword':'hours','reply':'We are open 9-18.','match':1}]");
                case "weapp_account": return JArray.Parse("[{'id':1,'appid':'wxa100','name':'LandaTix 小程序','path':'pages/index/index','open':1}]");
                case "weapp_fans": return JArray.Parse("[{'id':1,'openid':'o-wa-1','nickname':'Dave','tags':[],'messages':[]},{'id':2,'openid':'o-wa-2','nickname':'Erin','tags':[],'messages':[]}]");
                case "weapp_media": return JArray.Parse("[{'id':1,'media_type':1,'title':'card.png','url':'/files/card.png','groupid':1}]");
                case "weapp_group": return JArray.Parse("[{'id':1,'name':'默认分组'}]");
                case "weapp_article": return JArray.Parse("[{'id':1,'title':'Welcome','groupid':1}]");
                case "weapp_keyword": return JArray.Parse("[{'id':1,'keyword':'price','reply':'See the price list.'}]");
                case "dy_account": return JArray.Parse("[{'id':1,'openid':'dy-100','name':'LandaTix 抖音号'}]");
                case "dy_fans": return JArray.Parse("[{'id':1,'openid':'dy-f1','nickname':'Fay','tags':[1],'remark':'','messages':[]},{'id':2,'openid':'dy-f2','nickname':'Gus','tags':[],'remark':'','messages':[]}]");
                case "dy_tag": return JArray.Parse("[{'id':1,'name':'Fans club'}]");
                case "dy_video": return JArray.Parse("[{'id':1,'title':'Unboxing','url':'/files/unboxing.mp4'}]");
                case "dy_comment": return JArray.Parse("[{'id':1,'videoid':1,'content':'Where can I buy it?','replied':0}]");
                case "wxkefu_account": return JArray.Parse("[{'id':1,'open_kfid':'kf-1','name':'Service desk'}]");
                case "wxkefu_custom": return JArray.Parse("[{'id':1,'open_kfid':'kf-1','scene':'home','name':'Home page link'}]");
                case "wxkefu_rule": return JArray.Parse("[{'id':1,'keyword':'refund','reply':'Refunds take 3 days.'}]");
                case "weibo_account": return JArray.Parse("[{'id':1,'uid':'wb-100','name':'LandaTix 微博'}]");
                case "weibo_mention": return JArray.Parse("[{'id':1,'text':'@LandaTix my order is late'}]");
                case "weibo_comment": return JArray.Parse("[{'id':1,'statusid':1,'text':'Nice!'}]");
                case "wework_account": return JArray.Parse("[{'id':1,'corpid':'ww-100','name':'LandaTix 企业微信'}]");
                case "wework_group": return JArray.Parse("[{'id':1,'chatid':'g-1','name':'Customers'}]");
                default: return new JArray();
            }
        }

        JArray ChannelList(int acc, string key)
        {
            JArray list;
            if (!channelItems.TryGetValue(acc + ":" + key, out list))
                channelItems[acc + ":" + key] = list = ChannelSeed(key);
            return list;
        }

        static int NextId(JArray list)
        {
            return list.Count == 0 ? 1 : list.Max(i => (int?)i["id"] ?? 0) + 1;
        }

        // a JSON text posted as a string is read as the JSON it holds
        static JObject ChannelBody(JToken body)
        {
            if (body != null && body.Type == JTokenType.String)
            {
                try { body = JToken.Parse((string)body); } catch (Newtonsoft.Json.JsonException) { return new JObject(); }
            }
            return body as JObject ?? new JObject();
        }

        static List<string> ChannelIds(JObject b)
        {
            JToken ids = b["ids"] ?? b["id"] ?? b["conversations"] ?? b["openids"];
            if (ids == null || ids.Type == JTokenType.Null) return new List<string>();
            if (ids is JArray) return ids.Select(i => i is JObject ? (string)(i["id"] ?? i["openid"]) : i.ToString()).ToList();
            return ids.ToString().Split(',').Select(i => i.Trim()).Where(i => i.Length > 0).ToList();
        }

        static bool Matches(JObject item, JToken id)
        {
            string v = id.ToString();
            return (string)item["id"] == v || (string)item["openid"] == v || (string)item["appid"] == v;
        }

        /// <summary>
        /// A channel request: prefix (wechat, weapp, …) and name ("addtag", "getfanspaging"); answers ok
        /// with its data, or code 1001 (nothing to change, nothing found, a required field empty).
        /// </summary>
        public JObject Channel(OpSession s, string prefix, string name, JToken json)
        {
            lock (gate)
            {
                JObject b = ChannelBody(json);
                int acc = s.AccountId;
                if (name.EndsWith("_form")) name = name.Substring(0, name.Length - 5);
                string special = ChannelSpecial(s, prefix, name, b);
                if (special != null) return special == "" ? ChannelFail("not found") : ChannelOk(JToken.Parse(special));

                string op = "list", kind = name;
                string[] named;
                if (ChannelNames.TryGetValue(name, out named)) { op = named[0]; kind = named[1]; }
                else foreach (string[] v in ChannelVerbs)
                    if (name.StartsWith(v[0])) { op = v[1]; kind = name.Substring(v[0].Length); break; }
                foreach (string by in new[] { "bygroupid", "byowner", "bytags", "byremark", "byblack" })
                    if (kind.EndsWith(by)) { op = "batch"; kind = kind.Substring(0, kind.Length - by.Length); }
                if (op == "batch" && kind == "") kind = "fans";
                string canon;
                if (ChannelKinds.TryGetValue(kind, out canon)) kind = canon;
                JArray list = ChannelList(acc, prefix + "_" + kind);

                switch (op)
                {
                    case "list":
                        return ChannelOk(ListPage(list, b));
                    case "add":
                    case "save":
                        {
                            JObject found = op == "save" && b["id"] != null ? list.OfType<JObject>().FirstOrDefault(i => Matches(i, b["id"])) : null;
                            if (found != null) { found.Merge(b); return ChannelOk(found.DeepClone()); }
                            if (!b.Properties().Any(p => p.Value.Type != JTokenType.Null && p.Value.ToString() != "")) return ChannelFail("empty");
                            JObject item = (JObject)b.DeepClone();
                            item["id"] = NextId(list);
                            item["created"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                            if (kind == "mass" || kind == "push" || kind == "preview") Deliver(acc, prefix, item);
                            list.Add(item);
                            return ChannelOk(item.DeepClone());
                        }
                    case "upd":
                        {
                            JObject item = b["id"] == null ? null : list.OfType<JObject>().FirstOrDefault(i => Matches(i, b["id"]));
                            if (item == null) return ChannelFail("not found");
                            JObject changes = (JObject)b.DeepClone();
                            changes.Remove("id");
                            item.Merge(changes);
                            return ChannelOk(item.DeepClone());
                        }
                    case "batch":
                        {
                            List<string> ids = ChannelIds(b);
                            JObject changes = (JObject)b.DeepClone();
                            foreach (string k in new[] { "ids", "id", "conversations", "openids" }) changes.Remove(k);
                            var items = list.OfType<JObject>().Where(i => ids.Any(id => Matches(i, id))).ToList();
                            foreach (JObject i in items) i.Merge(changes);
                            return items.Count == 0 ? ChannelFail("not found") : ChannelOk(new JObject { ["count"] = items.Count });
                        }
                    default:
                        {
                            List<string> ids = ChannelIds(b);
                            var items = list.OfType<JObject>().Where(i => ids.Any(id => Matches(i, id))).ToList();
                            foreach (JObject i in items) i.Remove();
                            return items.Count == 0 ? ChannelFail("not found") : ChannelOk(new JObject { ["count"] = items.Count });
                        }
                }
            }
        }

        // the list filtered by the page's fields (keyword, group, tag, type) and cut to its page
        static JObject ListPage(JArray list, JObject b)
        {
            IEnumerable<JObject> items = list.OfType<JObject>();
            string keyword = (string)b["keyword"] ?? (string)b["key"];
            if (!string.IsNullOrEmpty(keyword))
                items = items.Where(i => i.Properties().Any(p => p.Value.Type == JTokenType.String && ((string)p.Value).Contains(keyword)));
            foreach (string f in new[] { "id", "openid", "groupid", "media_type", "type", "videoid", "qrcodeid", "open_kfid", "appid" })
                if (b[f] != null && b[f].Type != JTokenType.Null && b[f].ToString() != "" && b[f].ToString() != "0")
                    items = items.Where(i => i[f] == null || i[f].ToString() == b[f].ToString());
            if (b["tagid"] != null && b["tagid"].ToString() != "" && b["tagid"].ToString() != "0")
                items = items.Where(i => i["tags"] is JArray && i["tags"].Any(t => t.ToString() == b["tagid"].ToString()));
            var all = items.ToList();
            int page = Math.Max((int?)(b["page"] ?? b["pageindex"]) ?? 1, 1), size = (int?)(b["size"] ?? b["pagesize"]) ?? 0;
            var shown = size > 0 ? all.Skip((page - 1) * size).Take(size) : all;
            return new JObject { ["list"] = new JArray(shown.Select(i => i.DeepClone())), ["total"] = all.Count, ["page"] = page, ["size"] = size };
        }

        // a mass message, push or preview reaches the channel's stored fans (those of its tag, or the one named)
        void Deliver(int acc, string prefix, JObject item)
        {
            string tag = (string)item["tagid"], to = (string)item["openid"] ?? (string)item["towxname"];
            var fans = ChannelList(acc, prefix + "_fans").OfType<JObject>()
                .Where(f => (string.IsNullOrEmpty(tag) || tag == "0" || f["tags"] is JArray && f["tags"].Any(t => t.ToString() == tag))
                         && (string.IsNullOrEmpty(to) || (string)f["openid"] == to || (string)f["nickname"] == to)).ToList();
            foreach (JObject f in fans)
            {
                if (!(f["messages"] is JArray)) f["messages"] = new JArray();
                ((JArray)f["messages"]).Add(new JObject { ["massid"] = item["id"], ["content"] = item["content"] ?? item["text"] });
            }
            item["sent"] = fans.Count;
        }

        // what is not a plain list/add/change/delete; null when it is, "" when refused
        string ChannelSpecial(OpSession s, string prefix, string name, JObject b)
        {
            int acc = s.AccountId;
            switch (prefix + ":" + name)
            {
                case "wechat:getapilevel":
                    return new JObject { ["level"] = 2 }.ToString();
                case "wechat:updbyremark":
                    {
                        List<string> ids = ChannelIds(b);
                        var fans = ChannelList(acc, "wechat_fans").OfType<JObject>().Where(f => ids.Any(id => Matches(f, id))).ToList();
                        foreach (JObject f in fans) f["remark"] = b["remark"];
                        return new JObject { ["count"] = fans.Count }.ToString();
                    }
                case "wechat:getfanscount":
                    return new JObject { ["count"] = ChannelList(acc, "wechat_fans").Count }.ToString();
                case "wechat:reply":
                case "weapp:reply":
                case "dy:reply":
                    {
                        JObject fan = ChannelList(acc, prefix + "_fans").OfType<JObject>().FirstOrDefault(f => (string)f["openid"] == (string)b["openid"]);
                        if (fan == null) return "";
                        if (!(fan["messages"] is JArray)) fan["messages"] = new JArray();
                        ((JArray)fan["messages"]).Add(new JObject { ["content"] = b["content"] });
                        return new JObject { ["openid"] = fan["openid"], ["count"] = ((JArray)fan["messages"]).Count }.ToString();
                    }
                case "wechat:loadautoreplyrule":
                    return new JObject { ["parameters"] = new JObject { ["enabled"] = 1, ["match"] = new JArray("exact", "contains") }, ["rules"] = ChannelList(acc, "wechat_rule").DeepClone(), ["model"] = new JObject { ["keyword"] = "", ["reply"] = "", ["match"] = 1 } }.ToString();
                case "wechat:getmenus":
                    return new JArray(ChannelList(acc, "wechat_account").OfType<JObject>().Where(a => b["code"] == null || (string)a["code"] == (string)b["code"])
                        .Select(a => new JObject { ["code"] = a["code"], ["name"] = a["name"], ["menus"] = a["menus"] })).ToString();
                case "wechat:setmenu":
                    {
                        JObject account = ChannelList(acc, "wechat_account").OfType<JObject>().FirstOrDefault(a => b["code"] == null || (string)a["code"] == (string)b["code"]);
                        if (account == null || b["menus"] == null) return "";
                        account["menus"] = b["menus"];
                        return account.ToString();
                    }
                case "wxkefu:getparameters":
                    return new JObject { ["enabled"] = 1, ["welcome"] = "您好，请问有什么可以帮您？" }.ToString();
                case "wxkefu:getrulemodel":
                    return new JObject { ["keyword"] = "", ["reply"] = "", ["match"] = 1 }.ToString();
                case "wxkefu:qrcode":
                    {
                        if (string.IsNullOrEmpty((string)b["url"])) return "";
                        JArray codes = ChannelList(acc, "wxkefu_qrcode");
                        JObject code = new JObject { ["id"] = NextId(codes), ["url"] = b["url"] };
                        codes.Add(code);
                        return Newtonsoft.Json.JsonConvert.SerializeObject(Origin + "/h5/qrcode/" + code["id"] + "?content=" + Uri.EscapeDataString((string)b["url"]));
                    }
                case "weibo:useraccount_weibo_auth":
                case "wework:auth":
                case "wechat:thirdauth":
                case "weapp:thirdauth":
                    return new JObject { ["url"] = Origin + "/h5/auth/" + prefix + "?accountid=" + acc }.ToString();
                case "wxkefu:updatesecretstatus":
                    {
                        JArray accounts = ChannelList(acc, "wxkefu_account");
                        foreach (JObject a in accounts.OfType<JObject>()) a["secret"] = 1;
                        return new JObject { ["count"] = accounts.Count }.ToString();
                    }
                case "dy:replycomment":
                    {
                        JObject comment = b["id"] == null ? null : ChannelList(acc, "dy_comment").OfType<JObject>().FirstOrDefault(c => Matches(c, b["id"]));
                        if (comment == null || string.IsNullOrEmpty((string)b["content"])) return "";
                        comment["reply"] = b["content"];
                        comment["replied"] = 1;
                        return comment.ToString();
                    }
                case "dy:addsyncfanstask":
                    return new JObject { ["count"] = ChannelList(acc, "dy_fans").Count }.ToString();
                case "dy:massready":
                case "weapp:massready":
                    return new JObject { ["fans"] = ChannelList(acc, prefix + "_fans").Count, ["tags"] = ChannelList(acc, prefix + "_tag").DeepClone() }.ToString();
                case "weapp:getqrcodelogchart":
                    return new JArray(ChannelList(acc, "weapp_qrcodelog").OfType<JObject>().GroupBy(l => ((string)l["time"] ?? "").Split(' ')[0])
                        .Select(g => new JObject { ["date"] = g.Key, ["count"] = g.Count() })).ToString();
            }
            return WebentSpecial(s, prefix, name, b);
        }

        /// <summary>
        /// A request under one of the channel paths: the channel from the path (or, for /api/channel/, from
        /// the request's name), the name without it; answered in the caller's envelope.
        /// </summary>
        public JObject ChannelRequest(OpSession s, string prefix, string rest, JToken json, string style)
        {
            string name = rest.Trim('/');
            if (prefix == "cache")
            {
                string[] parts = name.Split('/');
                name = (parts.Length > 1 && parts[1] == "list" ? "get" : parts.Length > 1 ? parts[1] : "get") + parts[0];
            }
            if (prefix == null)
                prefix = name.Contains("weibo") ? "weibo" : "wework";
            if (name.StartsWith(prefix))
                name = name.Substring(prefix.Length).TrimStart('_');
            if (prefix == "wxkefu" && name == "updatesecretstatus")
                style = "ret";
            return ChannelEnvelope(Channel(s, prefix, name, json), style);
        }

        /// <summary>POST /visitor/scan {channel, qrcodeid}: a visitor scans a stored QR code; the scan is logged and counted on the code.</summary>
        public JObject ChannelScan(JToken json)
        {
            lock (gate)
            {
                JObject b = ChannelBody(json);
                string prefix = (string)b["channel"] ?? "weapp";
                int acc = (int?)b["accountid"] ?? 100100;
                JObject code = ChannelList(acc, prefix + "_qrcode").OfType<JObject>().FirstOrDefault(c => (string)c["id"] == (string)b["qrcodeid"]);
                if (code == null) return ChannelFail("not found");
                code["scans"] = ((int?)code["scans"] ?? 0) + 1;
                JArray log = ChannelList(acc, prefix + "_qrcodelog");
                log.Add(new JObject { ["id"] = NextId(log), ["qrcodeid"] = code["id"], ["groupid"] = code["groupid"], ["time"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") });
                return ChannelOk(code.DeepClone());
            }
        }

        /// <summary>GET /h5/qrcode/{id}?content=…: the PNG of a stored customer-service QR code's content; null when no code of that id holds it.</summary>
        public byte[] ChannelQrCode(string id, string content)
        {
            lock (gate)
                if (!channelItems.Where(l => l.Key.EndsWith(":wxkefu_qrcode")).SelectMany(l => l.Value).Any(c => (string)c["id"] == id && (string)c["url"] == content))
                    return null;
            return QRCoder.PngByteQRCodeHelper.GetQRCode(content, QRCoder.QRCodeGenerator.ECCLevel.M, 8);
        }

        /// <summary>The query's values as a body.</summary>
        public static JObject ChannelQuery(System.Collections.Specialized.NameValueCollection query)
        {
            return new JObject(query.AllKeys.Where(k => k != null).Select(k => new JProperty(k, query[k])));
        }

        static JObject ChannelOk(JToken data)
        {
            return new JObject { ["code"] = 0, ["msg"] = "", ["data"] = data };
        }

        static JObject ChannelFail(string text)
        {
            return new JObject { ["code"] = ParamError, ["msg"] = text, ["data"] = null };
        }

        /// <summary>The channel answer in the envelope its caller reads: errcode, status, common_successfully/link_data, or code.</summary>
        public static JObject ChannelEnvelope(JObject reply, string style)
        {
            JToken code = reply["code"], data = reply["data"], msg = reply["msg"];
            switch (style)
            {
                case "errcode": return new JObject { ["errcode"] = code, ["errmsg"] = msg, ["data"] = data };
                case "status": return new JObject { ["status"] = code, ["code"] = code, ["msg"] = msg, ["data"] = data };
                case "link": return new JObject { ["common_successfully"] = code, ["link_data"] = data };
                case "ret": return new JObject { ["ret"] = code.ToString(), ["errmsg"] = msg, ["code"] = code, ["data"] = data };
                default: return reply;
            }
        }
    }
}
