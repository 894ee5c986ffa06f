// Stand-in for the vendor's HTTP server: replies and content library
// (JSMain.LeaveMessageMenu.cs leaveFastreplySend and its customer lookup, JSMain.FileFavorites.cs AddFavorite/AddFileFavorite, JSMain.UpdateFavorites.cs
// updateMsg/getUpdateFavorites/updateFavorites, JSMain.ThemesStickers.cs Favorites/DownloadSkinThemes, JSMain.SkinListStatus.cs
// apiGetSkinInfoList). A quick reply
// counts its uses; an operator's favorites are kept with their type and status (1: changed, not
// yet taken by the client; 0: taken); every answer is {code, data}.
using System.Linq;
using Newtonsoft.Json.Linq;

namespace LandaTix.Server
{
    public partial class Store
    {
        /// <summary>POST /api/fastReply/fast_use {id|replyid}: the operator's quick reply is used once more; answered with its use count.</summary>
        public JObject FastReplyUse(OpSession s, JToken body)
        {
            lock (gate)
            {
                string id = Program.Str(body, "id") ?? Program.Str(body, "replyid");
                JObject reply = Arr("fastreplies").FirstOrDefault(f => (string)f["id"] == id && (int?)f["ownerid"] == s.OperatorId);
                if (reply == null)
                    return new JObject { ["code"] = ParamError, ["error"] = "fast reply not found" };
                reply["usecount"] = ((int?)reply["usecount"] ?? 0) + 1;
                return new JObject { ["code"] = 0, ["data"] = new JObject { ["id"] = reply["id"], ["usecount"] = reply["usecount"] } };
            }
        }

        /// <summary>POST /client/getSingleCustomer "{visitorid}" (a JSON text, as JSMain.LeaveMessageMenu.cs leaveGetSingleCustomer posts it): the visitor's customer record (Store.Customer.cs), else its session item.</summary>
        public JObject SingleCustomer(OpSession s, JToken body)
        {
            lock (gate)
            {
                JToken b = body != null && body.Type == JTokenType.String ? JToken.Parse((string)body) : body;
                Chat chat = FindChat(s.AccountId, Program.Str(b, "visitorid"));
                if (chat == null) return new JObject { ["code"] = VisitorIdInvalid, ["error"] = "visitorid_invalid" };
                JObject customer;
                customers.TryGetValue(s.AccountId + "/" + chat.VisitorId, out customer);
                return new JObject { ["code"] = 0, ["data"] = (customer ?? chat.Item).DeepClone() };
            }
        }

        System.Collections.Generic.List<JObject> Favorites(OpSession s)
        {
            return Arr("favorites").Where(f => (int?)f["ownerid"] == s.OperatorId && InAccount(f, s.AccountId)).ToList();
        }

        JObject AddFavorite(OpSession s, JObject b, int contenttype)
        {
            var list = Arr("favorites").ToList();
            var item = new JObject
            {
                ["id"] = list.Count == 0 ? 1 : list.Max(f => (int)f["id"]) + 1, ["accountid"] = s.AccountId, ["ownerid"] = s.OperatorId,
                ["type"] = (int?)b["type"] ?? 0, ["title"] = Program.Str(b, "title") ?? "", ["contenttype"] = contenttype,
                ["content"] = Program.Str(b, "content"), ["seq"] = Favorites(s).Count() + 1, ["status"] = 1
            };
            ((JArray)data["favorites"]).Add(item);
            return item;
        }

        /// <summary>POST /favorite/add_favorite {type, content?}: a given content is added; the answer lists the operator's favorites of that type.</summary>
        public JObject AddFavoriteList(OpSession s, JToken body)
        {
            lock (gate)
            {
                JObject b = body as JObject ?? new JObject();
                if (!string.IsNullOrEmpty(Program.Str(b, "content"))) AddFavorite(s, b, 0);
                int type = (int?)b["type"] ?? 0;
                return new JObject { ["code"] = 0, ["data"] = new JObject { ["list"] = new JArray(Favorites(s).Where(f => ((int?)f["type"] ?? 0) == type).OrderBy(f => (int)f["seq"]).Select(f => f.DeepClone())) } };
            }
        }

        /// <summary>POST /favorite/add_file_favorite {type, content: {url}}: the uploaded image becomes a favorite, answered as data.</summary>
        public JObject AddFileFavorite(OpSession s, JToken body)
        {
            lock (gate)
            {
                JObject b = body as JObject;
                if (string.IsNullOrEmpty(Program.Str(b, "content")))
                    return new JObject { ["code"] = ParamError, ["error"] = "content is required" };
                return new JObject { ["code"] = 0, ["data"] = AddFavorite(s, b, 2).DeepClone() };
            }
        }

        /// <summary>POST /favorite/get_myfavorite {status}: the operator's favorites in that status.</summary>
        public JObject MyFavorites(OpSession s, JToken body)
        {
            lock (gate)
            {
                int status = (int?)(body as JObject)?["status"] ?? 1;
                return new JObject { ["code"] = 0, ["data"] = new JObject { ["items"] = new JArray(Favorites(s).Where(f => (int)f["status"] == status).Select(f => f.DeepClone())) } };
            }
        }

        /// <summary>POST /favorite/update_status [ids]: the operator's favorites with those ids are taken (status 0); none found is a parameter error.</summary>
        public JObject UpdateFavoriteStatus(OpSession s, JToken body)
        {
            lock (gate)
            {
                var ids = (body as JArray)?.Select(t => (int?)t ?? 0).ToList();
                var found = ids == null ? null : Favorites(s).Where(f => ids.Contains((int)f["id"])).ToList();
                if (found == null || found.Count == 0)
                    return new JObject { ["code"] = ParamError, ["error"] = "favorite not found" };
                found.ForEach(f => f["status"] = 0);
                return new JObject { ["code"] = 0, ["data"] = new JArray(found.Select(f => f["id"])) };
            }
        }

        /// <summary>POST /Settings/Favorites {type, content} (JSMain.ThemesStickers.cs Favorites): the sticker becomes the operator's favorite of that type, answered as file; {errorcode}.</summary>
        public JObject SettingsFavorite(OpSession s, JToken body)
        {
            lock (gate)
            {
                JObject b = body as JObject;
                if (string.IsNullOrEmpty(Program.Str(b, "content")))
                    return new JObject { ["errorcode"] = ParamError, ["error"] = "content is required" };
                return new JObject { ["errorcode"] = 0, ["file"] = AddFavorite(s, b, 2).DeepClone() };
            }
        }

        /// <summary>POST /Settings/DownloadSystemSkinTheme [ids] (JSMain.ThemesStickers.cs DownloadSkinThemes): the account's skin themes of those ids
        /// are installed for the operator; none, or an id with no theme, is refused; {errorcode, data: the installed ids}.</summary>
        public JObject DownloadSkinThemes(OpSession s, JToken body)
        {
            lock (gate)
            {
                var ids = (body as JArray)?.Select(t => { int n; return int.TryParse(t.ToString(), out n) ? n : 0; }).ToList();
                var skins = Arr("skins").Where(k => InAccount(k, s.AccountId)).ToList();
                if (ids == null || ids.Count == 0 || ids.Any(id => !skins.Any(k => (int)k["id"] == id)))
                    return new JObject { ["errorcode"] = ParamError, ["error"] = "skin theme not found" };
                JArray installed = s.Operator["skinthemes"] as JArray ?? new JArray();
                foreach (int id in ids.Where(id => !installed.Any(t => (int)t == id))) installed.Add(id);
                s.Operator["skinthemes"] = installed;
                return new JObject { ["errorcode"] = 0, ["data"] = installed.DeepClone() };
            }
        }

        /// <summary>POST /usr/GetSkinInfoList {type?}: the account's skin themes (of that type when given).</summary>
        public JObject SkinInfoList(OpSession s, JToken body)
        {
            lock (gate)
            {
                int? type = (int?)(body as JObject)?["type"];
                return new JObject { ["code"] = 0, ["data"] = new JArray(Arr("skins").Where(k => InAccount(k, s.AccountId) && (type == null || (int?)k["type"] == type)).Select(k => k.DeepClone())) };
            }
        }
    }
}
