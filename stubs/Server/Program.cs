// Stand-in for the vendor's HTTP server that the LandaTix client talks to (the real one cannot be had).
// This file: the HttpListener loop on http://127.0.0.1:PORT/, the routes and the reply envelopes.
// Each client caller reads its own envelope, so each route answers in that caller's shape:
//   /chat/chat.ashx, /chat/send          {code, error}               (SynchData.Polling.cs, JSMain.UploadSendFile.cs)
//   /InterfaceForChat/SendText.ashx      {code, error}               (JSMain.LocalMessageSend.cs)
//   /operators/resetstatus, /user/logout {errorcode, errormsg}       (FMain.OperatorStatus.cs)
//   /Api/...                             {ErrorCode, Message, Data}  (SynchCommonData.cs)
//   /login                               {error, description, data}  (FLogin.cs)
//   /ds/query                            {fail, server}              (FLogin.cs)
//   /chatopt/GetDownloadUrl              {errcode, errmsg, data}     (JSMain.MessageCache.cs)
// The state lives in Store (Store.cs).
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LandaTix.Server
{
    public static class Program
    {
        private static Store store;
        [ThreadStatic] private static byte[] RawBody;
        [ThreadStatic] private static string FileType;

        public static int Main(string[] args)
        {
            int port = 8080;
            if (args.Length > 0 && !int.TryParse(args[0], out port))
            {
                Console.Error.WriteLine("usage: mono LandaTix.Server.exe [port=8080] [data.json]");
                return 2;
            }
            string dataPath = args.Length > 1 ? args[1] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data.json");
            store = new Store(dataPath) { Origin = "http://127.0.0.1:" + port };

            var listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            Console.WriteLine("LandaTix server stand-in listening on http://127.0.0.1:{0}/ (data: {1})", port, dataPath);
            while (listener.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = listener.GetContext(); }
                catch (HttpListenerException) { break; }
                catch (ObjectDisposedException) { break; }
                ThreadPool.QueueUserWorkItem(_ => Handle(ctx));
            }
            return 0;
        }

        private static void Handle(HttpListenerContext ctx)
        {
            HttpListenerRequest req = ctx.Request;
            int status = 200;
            JToken reply;
            try
            {
                var ms = new MemoryStream();
                req.InputStream.CopyTo(ms);
                RawBody = ms.ToArray();
                FileType = null;
                string body = Encoding.UTF8.GetString(RawBody);
                JToken json = null;
                if (body.Trim().Length > 0)
                {
                    try { json = JToken.Parse(body); }
                    catch (JsonException) { json = null; }
                }
                reply = Route(req.Url.AbsolutePath.TrimEnd('/').ToLowerInvariant(), req, json);
                if (reply == null)
                {
                    status = 404;
                    reply = new JObject { ["error"] = "no such endpoint: " + req.Url.AbsolutePath };
                }
            }
            catch (Exception ex)
            {
                status = 500;
                reply = new JObject { ["error"] = ex.Message };
                Console.WriteLine(ex);
            }
            try
            {
                bool file = reply.Type == JTokenType.Bytes;
                byte[] bytes = file ? (byte[])((JValue)reply).Value : Encoding.UTF8.GetBytes(reply.ToString(Formatting.None));
                ctx.Response.StatusCode = status;
                ctx.Response.ContentType = file ? FileType ?? "application/octet-stream" : "application/json; charset=utf-8";
                ctx.Response.ContentLength64 = bytes.Length;
                ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
                ctx.Response.OutputStream.Close();
            }
            catch (Exception ex)
            {
                Console.WriteLine("write failed: " + ex.Message);
            }
            Console.WriteLine("{0:HH:mm:ss} {1} {2} -> {3}", DateTime.Now, req.HttpMethod, req.Url.PathAndQuery, status);
        }

        private static JToken Route(string path, HttpListenerRequest req, JToken json)
        {
            // the stored uploads, at the address Store.Upload hands out
            if (path.StartsWith("/files/") && path != "/files/file") return store.StoredFile(Path.GetFileName(req.Url.AbsolutePath), out FileType);
            switch (path)
            {
                // FLogin.doLogin
                case "/ds/query": return store.DsQuery(req.QueryString["accountid"]);
                case "/login": return store.Login(json);

                // SynchData (polling) and the operator's send
                case "/chat/chat.ashx": return Authed(req, json, "code", s => store.Poll(s, json));
                case "/chat/send":
                case "/interfaceforchat/sendtext.ashx": return Authed(req, json, "code", s => store.OperatorSend(s, json));

                // FMain.OperatorStatus.cs
                case "/operators/resetstatus": return Authed(req, json, "errorcode", s => store.ResetStatus(s, json));
                case "/usr/getallstatus": return Authed(req, json, "code", s => store.AllStatus(s));
                case "/user/logout": return Authed(req, json, "errorcode", s => store.Logout(s));

                // SynchCommonData.cs
                case "/api/wechat/getnotice": return Authed(req, json, "ErrorCode", s => Ok(store.Notices(s)));
                case "/api/wechat/getdicts": return Authed(req, json, "ErrorCode", s => Ok(store.Dicts(s, json)));
                case "/api/quickreply/getpersonalsequencequickreply": return Authed(req, json, "ErrorCode", s => Ok(store.FastReplies(s)));
                case "/api/wxclient/getunreadmsgcount": return Authed(req, json, "ErrorCode", s => Ok(new JObject { ["Count"] = store.UnreadSessionCount(s) }));
                case "/api/wxclient/getuntreatedleavemessagecount": return Authed(req, json, "ErrorCode", s => Ok(new JObject { ["Count"] = store.UntreatedLeaveCount(s) }));
                case "/api/wxclient/getuntreatedworkordercount": return Authed(req, json, "ErrorCode", s => Ok(new JObject { ["Count"] = store.UntreatedWorkOrderCount(s) }));
                case "/api/wxclient/getchatsession":
                    return Authed(req, json, "ErrorCode", s =>
                    {
                        JObject item = store.ChatSession(s, Str(json, "VisitorId"));
                        return item == null ? Fail("ErrorCode", 1011, "visitorid_invalid") : Ok(new JObject { ["ChatSession"] = item });
                    });
                case "/api/wxclient/getchatsessionlist":
                case "/api/wxclient/getrecentchatsessionlist":
                    return Authed(req, json, "ErrorCode", s => Ok(store.ChatSessions(s, json as JArray)));
                case "/api/wxclient/getchatmessages": return Authed(req, json, "ErrorCode", s => Ok(store.ChatMessages(s, json)));

                // what the vendor's web chat widget would call, and the tests' handles
                case "/visitor/send": return store.VisitorSend(json);
                case "/visitor/leave": return store.VisitorLeave(json);
                case "/visitor/messages": return store.VisitorMessages(req.QueryString["visitorid"], req.QueryString["accountid"], req.QueryString["after"]);
                case "/admin/expire": return store.Expire(json);
            }
            // Opening and inviting (JSMain.cs, FMain.Invite.cs): {code, error}
            switch (path)
            {
                case "/chat/invitecolleague": return Authed(req, json, "code", s => store.InviteColleague(s, json));
            }
            // Chat actions (JSMain.SendFileChat.cs, JSMain.MessageCrmHistory.cs: ChatAction, ChatAPI, ClientConfiguration): {code, error}
            switch (path)
            {
                case "/chat/accept":
                case "/chat/direct": return Authed(req, json, "code", s => store.TakeChat(s, json));
                case "/chat/reject": return Authed(req, json, "code", s => store.RejectChat(s, json));
                case "/chat/close": return Authed(req, json, "code", s => store.CloseChat(s, json));
                case "/chat/blacklist": return Authed(req, json, "code", s => store.Blacklist(s, json));
                case "/chat/undo": return Authed(req, json, "code", s => store.UndoMessage(s, json));
                case "/chat/resend": return Authed(req, json, "code", s => store.ResendMessage(s, json));
                case "/chat/messagehistory": return Authed(req, json, "code", s => store.MessageHistory(s, json));
            }

            // Joining, inviting, online/offline (JSMain.Connect.cs, ChatAPI, InvitePublicChatEvent, JSMain.HistorySessions.cs): {code, session}
            switch (path)
            {
                case "/chat/fetchsession":
                case "/chat/fetchsession_new": return Authed(req, json, "code", s => store.FetchSession(s, json));
                case "/chat/invite":
                case "/chat/fastinvite":
                case "/chat/invitepublicchat": return Authed(req, json, "code", s => store.Invite(s, json));
                case "/api/session/online": return Authed(req, json, "code", s => store.SessionState(s, json, 1));
                case "/api/session/offline": return Authed(req, json, "code", s => store.SessionState(s, json, 0));
            }
            // Service evaluation (JSMain.SendFileChat.cs: ChatAPI; JSMain.MessageCrmHistory.cs: ChatEvaluateDispose): {code, session}
            switch (path)
            {
                case "/chat/invitescore": return Authed(req, json, "code", s => store.InviteScore(s, json));
                case "/chat/evaluate": return Authed(req, json, "code", s => store.Evaluate(s, json));
            }

            // Chat history (JSMain.RobotDicts.cs, JSMain.HistoryChats.cs, JSMain.DeleteSession.cs, SynchCommonData.SynchHistory*)
            switch (path)
            {
                case "/api/wxclient/gethistorysessionlist": return Authed(req, json, "ErrorCode", s => Ok(store.HistorySessions(s, json)));
                case "/api/wxclient/gethistorysession":
                    return Authed(req, json, "ErrorCode", s =>
                    {
                        JObject item = store.HistorySession(s, Str(json, "VisitorId"), Str(json, "ChatId"));
                        return item == null ? Fail("ErrorCode", 1011, "visitorid_invalid") : Ok(item);
                    });
                case "/api/wxclient/getcombinemessagerecords": return Authed(req, json, "ErrorCode", s => Ok(store.HistoryMessages(s, json)));
                case "/api/wxclient/gettrackrecords": return Authed(req, json, "ErrorCode", s => Ok(store.HistoryTracks(s, json)));
                case "/chathistory/endsession": return Authed(req, json, "code", s => store.EndSession(s, json));
                case "/sessionlist/deletesession": return Authed(req, json, "code", s => store.DeleteSession(s, json));
            }
            switch (path)
            {
                // media uploads (multipart), each in its caller's shape (JSMain.SendImage, JSMain.UploadSendFile, JSMain.VideoSend, JSMain.VoiceSend, SendAPI)
                case "/file/upload/chat": return Authed(req, json, "code", s => store.UploadReply(req, RawBody, "data", f => new JObject { ["src"] = f["url"], ["thumb"] = f["url"] }));
                case "/upload": return Authed(req, json, "code", s => store.UploadReply(req, RawBody, "info", f => f));
                case "/upload/upvoice": return Authed(req, json, "code", s => store.UploadReply(req, RawBody, "data", f => new JObject { ["url"] = f["url"], ["playlength"] = int.Parse(req.QueryString["playlength"] ?? "0"), ["length"] = f["length"] }));
                case "/interfaceforchat/upload.ashx": return Authed(req, json, "code", s => store.UploadReply(req, RawBody, null, f => f));
                // JSMain.VideoSend uploads and sends on the one address: a JSON body is the send
                case "/customer/uploadimg": return Authed(req, json, "code", s => json is JObject ? store.MediaSend(s, json, 5) : store.UploadReply(req, RawBody, "msg", f => new JObject { ["url"] = f["url"], ["thumburl"] = f["url"], ["playlength"] = 0, ["length"] = f["length"] }));
                // media sends: the operator's message to the visitor
                case "/msggateway/sendasyncmsg": return Authed(req, json, "code", s => store.MediaSend(s, json, 1, "visitorid", "accountid", "clientmsgid", "msg"));
                case "/msg/sendvoice": return Authed(req, json, "code", s => store.MediaSend(s, json, 4, "url", "msg", "playlength", "size"));
                case "/interfaceforchat/sendimage.ashx": return Authed(req, json, "code", s => store.MediaSend(s, json, 1));
                case "/interfaceforchat/sendfile.ashx": return Authed(req, json, "code", s => store.MediaSend(s, json, 2));
                case "/interfaceforchat/sendvoice.ashx": return Authed(req, json, "code", s => store.MediaSend(s, json, 4));
                case "/interfaceforchat/sendimgtxtlink.ashx": return Authed(req, json, "code", s => store.MediaSend(s, json, 6));
                case "/interfaceforchat/sendtransfertask.ashx": return Authed(req, json, "code", s => store.MediaSend(s, json, 8));
            }
            // Chat history "more" (JSMain.ImageCopyClicks.cs ChathistoryMoreClick): {code, data: {message}}
            switch (path)
            {
                case "/chathistory/messageparse": return Authed(req, json, "code", s => store.MessageParse(s, json));
            }
            // Export and save (ExphisDispose, JSMain.LoginOutDownload.cs, JSMain.DownloadVideo.cs, JSMain.ExportChatList.cs): {code, error}, files as bytes
            switch (path)
            {
                case "/history/export": return Authed(req, json, "code", s => store.ExportHistory(s, json));
                case "/history/exportstatus": return Authed(req, json, "code", s => store.ExportStatus(s, json));
                case "/history/exportlist": return Authed(req, json, "code", s => store.ExportList(s));
                case "/history/exportdelete": return Authed(req, json, "code", s => store.ExportDelete(s, json));
                case "/chat/export": return Authed(req, json, "code", s => store.ExportChatList(s));
                case "/video/check": return Authed(req, json, "code", s => store.VideoCheck(s, json));
                case "/history/download":
                case "/chat/download":
                case "/video/download": return Authed(req, json, "code", s => store.Download(s, req.QueryString["filename"]));
                case "/visitor/upload": return store.VisitorUpload(json);
            }

            // Session list and search (JSMain.ServerSearch.cs, JSMain.FastreplyLists.cs): {code, data}. GetServerSessionList
            // posts to Config.ServerURL + Res.Public.String298, a hidden string (empty): the root.
            switch (path)
            {
                case "/user/searchusers": return Authed(req, json, "code", s => store.SearchUsers(s, json));
                case "/chat/searchchatlogs": return Authed(req, json, "code", s => store.SearchChatLogs(s, json));
                case "": return Authed(req, json, "code", s => store.ServerSessionList(s, json));
            }
            // Translation (Translate.BaiDuTranslate, at Res.Editon.TranslateServer): the service's own reply
            switch (path)
            {
                case "/api/trans/vip/translate": return store.Translate(req.QueryString["q"], req.QueryString["from"], req.QueryString["to"]);
            }
            // Transfer and join (JSMain.SendFileChat.cs: ChatAction, CEFMgr; JSMain.SessionTransfer.cs, JSMain.MessageCache.cs)
            switch (path)
            {
                case "/chat/transfer":
                case "/chat/turnout":
                case "/smsg/transfersession": return Authed(req, json, "code", s => store.Transfer(s, json));
                case "/chat/transferoutobjects": return Authed(req, json, "code", s => store.TransferOutObjects(s, json));
                case "/smsg/joinsession": return Authed(req, json, "code", s => store.TakeChat(s, json));
                case "/smsg/gethistory": return Authed(req, json, "code", s => store.SessionHistory(s, json));
                case "/chatopt/getdownloadurl": return Authed(req, json, "errcode", s => store.DownloadUrl(s, json));
            }
            // The settings window (JSSettingsController, JSSettings.ModifyPhoneEmail.cs): {code, message, body}, {code, error}
            switch (path)
            {
                case "/cmdsyssettings/getsystemsetting": return Authed(req, json, "code", s => store.SystemSetting(s, json));
                case "/user/password/modify/complete": return Authed(req, json, "code", s => store.ModifyPassword(s, json));
                case "/user/phone/modify/complete": return Authed(req, json, "code", s => store.ModifyContact(s, json, "phone"));
                case "/user/email/modify/complete": return Authed(req, json, "code", s => store.ModifyContact(s, json, "email"));
                case "/weixin/bind": return Authed(req, json, "code", s => store.WeixinBind(s, json));
                case "/weixin/logout": return Authed(req, json, "code", s => store.WeixinLogout(s));
                case "/user/password/reset": return Authed(req, json, "code", s => store.ResetPassword(s, json));
                case "/checkpassword": return Authed(req, json, "code", s => store.CheckPassword(s, json));
                case "/profile/setpasswordpolicy": return Authed(req, json, "ErroCode", s => store.PasswordPolicy(s, json));
                case "/user/set_profile": return Authed(req, json, "code", s => store.SetProfile(s, json));
                case "/setting/setheadphoto": return Authed(req, json, "result", s => store.SetHeadPhoto(s, json));
                case "/chatmobileapi/setting.ashx": return req.QueryString["action"] == "GetCode" ? Authed(req, json, "ret", s => store.SendCode(s, json)) : req.QueryString["action"] == "UpdateSetting" ? Authed(req, json, "ret", s => store.SysSettingsSave(s, json)) : null;
            }
            // Custom faces (JSMain.FastSendFaces.cs addCustomFace through FMain.UploadData, loadCustomFace) and stickers (JSMain.ThemesStickers.cs UploadStiker)
            if (path.StartsWith("/store/face/")) return store.Face(path);
            switch (path)
            {
                case "/message/send_image": if (json is JObject) break; return Authed(req, json, "code", s => store.FaceUpload(req, RawBody));
                case "/mapp/appapi.aspx": return Authed(req, json, "code", s => store.UploadReply(req, RawBody, "data", f => f));
            }
            // Work orders (DataCache, CommonEvents, SynchCommonData.SynchWorkOrders): {ErrorCode, Message, Data};
            // the order's detail (JSMain.UserMain.cs GetWorkOrder): {code, Data | msg}
            switch (path)
            {
                case "/api/wxclient/getworkorderlist": return Authed(req, json, "ErrorCode", s => store.WorkOrderList(s, json));
                case "/api/wxclient/addworkorder": return Authed(req, json, "ErrorCode", s => store.WorkOrderAdd(s, json));
                case "/api/wxclient/editworkorder": return Authed(req, json, "ErrorCode", s => store.WorkOrderEdit(s, json));
                case "/api/wxclient/batcheditworkorder": return Authed(req, json, "ErrorCode", s => store.WorkOrderBatchEdit(s, json));
                case "/api/wxclient/batchdelworkorder": return Authed(req, json, "ErrorCode", s => store.WorkOrderBatchDel(s, json));
                case "/api/wxclient/getworkorderoperators": return Authed(req, json, "ErrorCode", s => Ok(store.WorkOrderOperators(s)));
                case "/api/wxclient/getworkordertypes": return Authed(req, json, "ErrorCode", s => Ok(store.WorkOrderTypes(s)));
                case "/api/wxclient/workorderinit": return Authed(req, json, "ErrorCode", s => store.WorkOrderInit(s));
                case "/api/wxclient/getworkordercustomer": return Authed(req, json, "ErrorCode", s => store.WorkOrderCustomers(s, json, false));
                case "/api/wxclient/editworkordercustomer": return Authed(req, json, "ErrorCode", s => store.WorkOrderCustomers(s, json, true));
                case "/api/wxclient/editworkordercustomertags": return Authed(req, json, "ErrorCode", s => store.WorkOrderCustomerTags(s, json));
                case "/api/wxclient/addworkordermessage": return Authed(req, json, "ErrorCode", s => store.WorkOrderAddMessage(s, json));
                case "/api/wxclient/getworkorderreplies": return Authed(req, json, "ErrorCode", s => Ok(store.FastReplies(s)));
                case "/chat/api/chat/getworkorder": return Authed(req, json, "code", s => store.WorkOrderDetail(s, json));
            }
            // Statistics (DataCache, StatisticManager): /Api/Statistic/{action}, {ErrorCode, Message, Data} (Store.Statistic.cs)
            if (path.StartsWith("/api/statistic/"))
                return Authed(req, json, "ErrorCode", s => store.Statistic(s, path.Substring("/api/statistic/".Length)));
            // The robot (JSMain.RobotDicts.cs's events, JSMain.RobotQAEdit.cs's page-named GETs, the question lists, the
            // test chat and the analysis): /Api/Robot/{action}, {ErrorCode, Message, Data} (Store.Robot.cs)
            if (path.StartsWith("/api/robot/"))
                return Authed(req, json, "ErrorCode", s => store.Robot(s, path.Substring("/api/robot/".Length), json, req.QueryString));
            // Replies and content library (JSMain.LeaveMessageMenu.cs, JSMain.FileFavorites.cs, JSMain.UpdateFavorites.cs, JSMain.SkinListStatus.cs): {code, data}; JSMain.ThemesStickers.cs's /Settings/*: {errorcode}
            switch (path)
            {
                case "/api/fastreply/fast_use": return Authed(req, json, "code", s => store.FastReplyUse(s, json));
                case "/client/getsinglecustomer": return Authed(req, json, "code", s => store.SingleCustomer(s, json));
                case "/favorite/add_favorite": return Authed(req, json, "code", s => store.AddFavoriteList(s, json));
                case "/favorite/add_file_favorite": return Authed(req, json, "code", s => store.AddFileFavorite(s, json));
                case "/favorite/upload/0": return Authed(req, json, "code", s => store.UploadReply(req, RawBody, "data", f => new JObject { ["url"] = f["url"] }));
                case "/favorite/get_myfavorite": return Authed(req, json, "code", s => store.MyFavorites(s, json));
                case "/favorite/update_status": return Authed(req, json, "code", s => store.UpdateFavoriteStatus(s, json));
                case "/usr/getskininfolist": return Authed(req, json, "code", s => store.SkinInfoList(s, json));
                case "/settings/favorites": return Authed(req, json, "errorcode", s => store.SettingsFavorite(s, json));
                case "/settings/downloadsystemskintheme": return Authed(req, json, "errorcode", s => store.DownloadSkinThemes(s, json));
            }
            // routes: sysset (system settings)
            // System settings (JSSettings.RolesParameters.cs's wrappers, FSettings.Bridge.cs): {code, result, errorCode, errorcode,
            // status_code, ret, data} (Store.Sysset.cs); the operator's user settings (JSSettings.ChatUserSettings.cs): {code, data}
            switch (path)
            {
                case "/cmdsyssettings/getsystemsettings": return Authed(req, json, "code", s => store.SysSettingsGet(s, json, false));
                case "/cmdsyssettings/getsystemsettingswithcpts": return Authed(req, json, "code", s => store.SysSettingsGet(s, json, true));
                case "/cmdsyssettings/getsystemsettingsbyop": return Authed(req, json, "code", s => store.SysSettingsByOp(s, json));
                case "/cmdsyssettings/savesettings":
                case "/cmdsyssettings/savesetting": return Authed(req, json, "code", s => store.SysSettingsSave(s, json));
                case "/chat/saveusersetting": return Authed(req, json, "code", s => store.UserSettings(s, json, true));
                case "/chat/getusersettings": return Authed(req, json, "code", s => store.UserSettings(s, json, false));
            }

            // routes: other settings (settings through other endpoints)
            // Settings read and saved through the other endpoints (JSSettings.UpdateUserSetting, JSSettings.UsersSettings, JSSettings.GetSaveSetting, JSSettings.ClientSetting, JSSettings.UserConfigServer, JSSettings.UserSetting, JSSettings.ClientInfo, JSSettings.DingdongSetting, JSSettings.QuotaList):
            // one store (Store.OtherSettings.cs), each family in its own envelope
            switch (path)
            {
                case "/api/setting/getsetting": return Authed(req, json, "code", s => store.SettingsRead(s, json, "code", "data"));
                case "/api/setting/savesetting":
                case "/api/setting/updatesetting": return Authed(req, json, "code", s => store.SettingsSave(s, json, false, "code", "data"));
                case "/api/setting/updateusersetting": return Authed(req, json, "code", s => store.SettingsSave(s, json, true, "code", "data"));
                case "/api/users/getsettings": return Authed(req, json, "result", s => store.SettingsRead(s, json, "result", "data"));
                case "/api/users/savesettings": return Authed(req, json, "result", s => store.SettingsSave(s, json, false, "result", "data"));
                case "/settings/getsetting": return Authed(req, json, "code", s => store.SettingsRead(s, json, "code", "info"));
                case "/settings/savesetting": return Authed(req, json, "code", s => store.SettingsSave(s, json, false, "code", "info"));
                case "/services/clientsetting/load": return Authed(req, json, "code", s => store.SettingsRead(s, json, "code", "data"));
                case "/services/clientsetting/update": return Authed(req, json, "code", s => store.SettingsSave(s, json, false, "code", "data"));
                case "/pcchat/getsettingsuserconfigtoserver": return Authed(req, json, "Code", s => store.SettingsRead(s, json, "Code", "Data"));
                case "/pcchat/savesettingsuserconfigtoserver": return Authed(req, json, "Code", s => store.SettingsSave(s, json, true, "Code", "Data"));
                case "/user/getusersetting": return Authed(req, json, "errcode", s => store.SettingsRead(s, json, "errcode", "jData"));
                case "/user/updusersetting": return Authed(req, json, "errcode", s => store.SettingsSave(s, json, true, "errcode", "jData"));
                case "/jsresult/getclientinfo": return Authed(req, json, "code", s => store.SettingsRead(s, json, "code", "data"));
                case "/jsresult/clientsave": return Authed(req, json, "code", s => store.SettingsSave(s, json, false, "code", "data"));
                case "/api/setting/get": return Authed(req, json, "ErrorCode", s => store.SettingsRead(s, json, "ErrorCode", "Data"));
                case "/api/user/getsetting": return Authed(req, json, "errorcode", s => store.SettingsRead(s, json, "errorcode", "data"));
            }

            // routes: prefs (notifications, hotkeys, appearance, network, version, feedback)
            // notifications {code, data}, saved settings and hotkeys {code, data}, colour schemes and backgrounds
            // {code, data} / {ret, ohterUrl}, connectivity {code, result}, versions (each caller's envelope),
            // clauses {error, data}, feedback {errorCode, errorMessage} / {code, obj} (Store.Prefs.cs); a refused
            // login answers under the key its caller reads
            JToken Pref(string key, Func<Store.OpSession, JToken> h)
            {
                bool ran = false;
                JToken r = Authed(req, json, "code", s => { ran = true; return h(s); });
                return ran ? r : new JObject { [key] = r["code"], ["msg"] = r["error"] };
            }
            switch (path)
            {
                case "/account/setnotifysetting": return Authed(req, json, "code", s => store.SetNotifySetting(s, json));
                case "/account/getnotifysetting": return Authed(req, json, "code", s => store.GetNotifySetting(s, json));
                case "/api/settings/savemsgnodisturb": return Authed(req, json, "code", s => store.SaveMsgNoDisturb(s, json));
                case "/api/settings/save":
                case "/api/settings/savescreenshotsetting":
                case "/api/usersetting/set":
                case "/account/sssavesoftsettinginfo": return Authed(req, json, "code", s => store.SaveSettings(s, json));
                case "/api/usersetting/get":
                case "/account/getsoftsettinginfo": return Authed(req, json, "code", s => store.GetSettings(s));
                case "/v1/color_scheme/search": return Authed(req, json, "code", s => store.ColorSchemes(json));
                case "/meet/bg/getdiy": return Authed(req, json, "code", s => store.DiyBackgrounds(s, json));
                case "/settings/user.php": return req.QueryString["action"] == "ChangeBgImage" ? Pref("ret", s => store.ChangeBgImage(s, req, RawBody)) : null;
                case "/checkconnectstatus": return Authed(req, json, "code", s => store.CheckConnect(s, req));
                case "/api/version/getlastedinfo": return Pref("errorCode", s => store.VersionInfo(s, "getlastedinfo", json));
                case "/api/version/check": return Authed(req, json, "code", s => store.VersionInfo(s, "check", json));
                case "/api/version/beginupdate": return Authed(req, json, "code", s => store.VersionInfo(s, "beginupdate", json));
                case "/api/settings/getversioninfo": return Authed(req, json, "code", s => store.VersionInfo(s, "getversioninfo", json));
                case "/getlastappversion": return Authed(req, json, "code", s => store.VersionInfo(s, "getlastappversion", json));
                case "/download/new": return store.DownloadNew(Encoding.UTF8.GetString(RawBody));
                case "/users/clause":
                case "/users/clause/child": return Pref("error", s => store.Clause(path));
                case "/api/feedback/add": return Pref("errorCode", s => store.Feedback(s, json, false));
                case "/user/commit_feedback": return Authed(req, json, "code", s => store.Feedback(s, json, true));
            }

            // routes: service (service configuration)
            // Service configuration (Store.Service.cs): the managers' lists, {code, message, data}
            if (path.StartsWith("/cmdservicesettings/operators/")) return Authed(req, json, "code", s => store.Operators(s, path.Substring("/cmdservicesettings/operators/".Length), json));
            if (path.StartsWith("/cmdservicesettings/"))
            {
                string[] parts = path.Split('/');
                string op = parts.Length > 3 ? parts[3] : "list";
                return Authed(req, json, "code", s => parts[2] == "blacklist" ? store.BlackList(s, op, json) : store.ServiceSetting(s, parts[2], op, json));
            }
            switch (path)
            {
                // the blacklists (JSSettings.MyBlacklist, JSSettings.FriendBlacklist, JSSettings.BasicInfoBlacks): one list of the account
                case "/user/getblacks": return Authed(req, json, "code", s => store.BlackList(s, "list", json));
                case "/user/removeblack":
                case "/user/batchdelblacks":
                case "/friend/removeblack": return Authed(req, json, "code", s => store.BlackList(s, "delete", json));
                case "/friend/addblack": return Authed(req, json, "code", s => store.BlackList(s, "add", json));
                case "/friend/getblacklist": return Authed(req, json, "code", s => store.BlackList(s, "page", json));
                case "/friend/getinfo": return Authed(req, json, "code", s => store.BlackList(s, "info", json));
                // quick replies (JSSettings.FastReplyOperators's SettingsManager, JSSettings.FastReplyGroups, JSSettings.ReplyGroupUpdate, JSSettings.FastReplyAdd, JSSettings.FastReplyItems, JSSettings.FastReplyExport, JSSettings.FastReplySync, JSSettings.FastReplyUpdate)
                case "/fastreplygroup/queryfastreplygroupitems": return Authed(req, json, "code", s => store.FastReplyGroup(s, "query", json));
                case "/fastreplygroup/addfastreplygroupitem": return Authed(req, json, "code", s => store.FastReplyGroup(s, "add", json));
                case "/fastreplygroup/modifyfastreplygroupitem":
                case "/fastreplygroup/updatefastreplygroup": return Authed(req, json, "code", s => store.FastReplyGroup(s, "modify", json));
                case "/fastreplygroup/deletefastreplygroupitem":
                case "/fastreplygroup/delfastreplygroup": return Authed(req, json, "code", s => store.FastReplyGroup(s, "delete", json));
                case "/fastreplygroup/swapfastreplygroupitem": return Authed(req, json, "code", s => store.FastReplyGroup(s, "swap", json));
                case "/fastreply/queryfastreplyitems": return Authed(req, json, "code", s => store.FastReply(s, "query", json));
                case "/fastreply/addfastreplyitem": return Authed(req, json, "code", s => store.FastReply(s, "add", json));
                case "/fastreply/modifyfastreplyitem": return Authed(req, json, "code", s => store.FastReply(s, "modify", json));
                case "/fastreply/deletefastreplyitem": return Authed(req, json, "code", s => store.FastReply(s, "delete", json));
                case "/fastreply/swapfastreplyitem": return Authed(req, json, "code", s => store.FastReply(s, "swap", json));
                case "/fastreply/synctomobile": return Authed(req, json, "code", s => store.FastReply(s, "sync", json));
                case "/servers/updatefastreplys": return Authed(req, json, "errcode", s => Store.SvcAlias(store.FastReply(s, "delete", json), "errcode"));
                case "/servers/updatefastreply": return Authed(req, json, "errcode", s => store.SaveFastReply(s, json));
                case "/multiopt/fastreply/get_fastreply_list": return Authed(req, json, "errorcode", s => Store.SvcAlias(store.FastReply(s, "query", json), "errorcode"));
                // operators, roles, permissions (JSSettings.OperatorList, JSSettings.UserPermitUpdate, JSSettings.RoleSave, JSSettings.MemberList, FSettings.RoleRequest)
                case "/api/members/getusers": return Authed(req, json, "code", s => store.Members(s, "getusers", json));
                case "/api/members/updateuser": return Authed(req, json, "code", s => store.Members(s, "updateuser", json));
                case "/api/common/roletype_reg":
                case "/api/common/roletype_update":
                case "/api/common/roletype_del": return Authed(req, json, "code", s => store.Role(s, path.Substring("/api/common/".Length), json));
                case "/userpermit": return Authed(req, json, "code", s => store.UserPermit(s));
                case "/api/setting/setoperatorlist": return Authed(req, json, "code", s => store.ServiceSetting(s, "operatorpermission", "add", json));
                case "/api/setting/sendeditpermission": return Authed(req, json, "code", s => store.ServiceSetting(s, "permissionrequest", "add", json));
                // sensitive-word log, common phrases (JSSettings.SecuritySafe, JSSettings.UsualPhrase)
                case "/logsensitive/remove": return Authed(req, json, "code", s => store.ClearSensitiveLog(s, json));
                case "/webapi.php": return req.QueryString["action"] == "getwords" ? Authed(req, json, "errcode", s => store.Words(s, req.QueryString["page"], req.QueryString["size"])) : null;
                // batch send to visitors (JSSettings.BatchSendStatistics)
                case "/c.chatservice.example/settings/set_cn.php": return Authed(req, json, "code", s => store.BatchSend(s, json));
                case "/c.chatservice.example/settings/batchsend_list_status_record.php": return Authed(req, json, "code", s => store.BatchStatistics(s, json));
                case "/c.chatservice.example/settings/batchsend_circular.php": return Authed(req, json, "code", s => store.BatchCircular(s, json));
                // the web-chat SDK for the page's reporter server (JSONProxy.NativeJsInterface.DownloadJavaScriptPackage)
                case "/chatpage/sdk":
                    return Authed(req, json, "code", s =>
                    {
                        FileType = "application/javascript";
                        return new JValue(Encoding.UTF8.GetBytes("/* LandaTix web chat SDK */\nwindow.LandaTixChat = { accountid: " + s.AccountId + ", server: " + JsonConvert.SerializeObject(Str(json, "server") ?? "") + " };\n"));
                    });
            }

            // routes: channels (channels)
            // Channels (Store.Channels.cs): official accounts, mini-programs, Douyin, Weibo, WeCom,
            // WeChat customer service; each path names the channel, the verb and the kind of item
            if (path == "/visitor/scan") return store.ChannelScan(json);
            if (path.StartsWith("/h5/qrcode/"))
            {
                byte[] png = store.ChannelQrCode(path.Substring("/h5/qrcode/".Length), req.QueryString["content"]);
                FileType = "image/png";
                return png == null ? null : new JValue(png);
            }
            if (path == "/domainaction_thirdpartyquery")
                return Authed(req, json, "code", s => Store.ChannelEnvelope(store.Channel(s, "weapp", "getlist", json), "link"));
            foreach (string[] c in new[] { new[] { "/mpapi/", "wechat", "errcode" }, new[] { "/telsarenphoto/", "weapp", "status" }, new[] { "/api/weapp/", "weapp", "status" },
                new[] { "/api/wxkefu/", "wxkefu", "code" }, new[] { "/api/douyin/", "dy", "code" }, new[] { "/api/channel/", null, "code" },
                new[] { "/api/enterprise/", "enterprise", "code" }, new[] { "/api/web/", "web", "code" }, new[] { "/api/cache/", "cache", "code" } })
                if (path.StartsWith(c[0])) // a request without a body names its values in the query
                    return Authed(req, json, c[2], s => store.ChannelRequest(s, c[1], path.Substring(c[0].Length),
                        json ?? Store.ChannelQuery(req.QueryString), c[2]));

            // routes: records (records, exports, logs, uploads)
            switch (path)
            {
                // chat records (JSSettings.ChatHistoryExport.cs, JSSettings.ExportChatRecord, JSSettings.PasswordClearData, JSSettings.Support.cs importChatRecords)
                case "/api/chatrecords": return Authed(req, json, "code", s => store.ChatRecords(s, json));
                case "/logservice/logexportchatrecord": return Authed(req, json, "code", s => store.ChatRecordText(s, json));
                case "/chat/importrecords": return Authed(req, json, "code", s => store.ImportChatRecords(s, json));
                case "/cleardata": return Authed(req, json, "code", s => store.ClearChatRecords(s));
                // statistics export and the account's uploads (JSSettings.GroupMemberStatistics.cs, JSSettings.FileLog)
                case "/api/group/membermessagestatistics": return Authed(req, json, "code", s => store.MemberStatistics(s, json));
                case "/setting/getfilelog": return Authed(req, json, "code", s => store.FileLog(s, json));
                case "/setting/getfileinfo": return Authed(req, json, "code", s => store.FileInfo(s, json));
                // account logs (JSSettings.SmsLoginLog.cs {status, data}, JSSettings.PayQRCode {ErrorCode, Data})
                case "/settingsvc.asmx/getloginlog": return Authed(req, json, "code", s => store.LoginLogList(s, json));
                case "/settingsvc.asmx/getsms": return Authed(req, json, "code", s => store.SmsLog(s, json));
                case "/mineaccountlist": return Authed(req, json, "ErrorCode", s => store.InOutRecords(s, json));
                // uploads (JSSettings.OpenFile.cs {code, data: the address}, JSSettings.SendVoice voice {code, data: the file})
                case "/v1/file/upload": return Authed(req, json, "code", s => store.RecordUpload(s, req, RawBody, "code", "data", f => f["url"]));
                case "/user/enterfile.ashx": return Authed(req, json, "code", s => store.RecordUpload(s, req, RawBody, "code", "data", f => f));
                // payment QR (JSSettings.PayQRCode.cs)
                case "/updatepayqrcode": return Authed(req, json, "ErrorCode", s => store.UpdatePayQRCode(s));
                // contact groups (JSSettings.GroupInfo.cs {ErrorCode, Data}, JSSettings.MyGroups {err_code, data})
                case "/user/insertgroupinfo":
                case "/user/updategroupinfo":
                case "/user/deletegroupinfo":
                case "/user/updategrouporder": return Authed(req, json, "ErrorCode", s => store.GroupInfo(s, path.Substring("/user/".Length), json));
                case "/group/querymygroup":
                case "/group/querymyasset": return Authed(req, json, "code", s => store.MyGroups(s, json));
                // the other features (JSSettings.MemberLabels.cs, JSSettings.IncomeChallengers, JSSettings.Likes, JSSettings.UncommonInfo)
                case "/account/moneylog": return Authed(req, json, "code", s => store.RecordListPage(s, "moneylog", "status", json));
                case "/account/yybtcount": return Authed(req, json, "code", s => store.ChallengerCount(s));
                case "/likefind": return Authed(req, json, "code", s => store.LikeFind(s, json));
                case "/getalllikes": return Authed(req, json, "code", s => store.RecordListPage(s, "likes", "code", json));
                case "/asset/member_and_live.axd": return Authed(req, json, "code", s => store.MemberLabels(s, req.QueryString["type"], json));
                case "/asset/supplier.axd": return Authed(req, json, "code", s => store.RecordSave(s, "apisettings", "code", json, false));
                case "/productsystem/uncommoninfo/addedituncommoninfo.ashx": return Authed(req, json, "code", s => store.RecordSave(s, "uncommoninfo", "code", json, false));
                case "/productsystem/accountinfo/saveaccountaction.ashx": return Authed(req, json, "code", s => store.RecordSave(s, "accountactions", "code", json, true));
            }

            // routes: customer (customer profile, CRM, tokens, leave messages, exports)
            switch (path)
            {
                case "/api/wxclient/getcustomer": return Authed(req, json, "ErrorCode", s => store.CustomerGet(s, json));
                case "/api/wxclient/savecustomer": return Authed(req, json, "ErrorCode", s => store.CustomerSave(s, json));
                case "/api/crm/gettoken": return Authed(req, json, "ErrorCode", s => store.CrmToken(s, json, false));
                case "/api/crm/refreshtoken": return Authed(req, json, "ErrorCode", s => store.CrmToken(s, json, true));
                case "/wx_api/javascript/query_visitor_info": return Authed(req, json, "code", s => store.Crm(s, "query_visitor_info", json));
                case "/wx_api/javascript/update_visitor_info": return Authed(req, json, "code", s => store.Crm(s, "update_visitor_info", json));
            }
            if (path.StartsWith("/crm/")) return Authed(req, json, "code", s => store.Crm(s, path.Substring("/crm/".Length), json));
            if (path.StartsWith("/leave/")) return Authed(req, json, "code", s => store.Leave(s, path.Substring("/leave/".Length), json));

            // routes: mainrest (the rest of JSMain)
            switch (path)
            {
                case "//login/loginout": return Authed(req, json, "code", s => store.RestLogout(s, "code"));
                case "/chatopt/userlogout": return Authed(req, json, "errcode", s => store.RestLogout(s, "errcode"));
                case "/usr/logout": return Authed(req, json, "code", s => store.RestLogout(s, "code"));
                case "/api/getversionofwindowsbycurrent": return Authed(req, json, "code", s => store.RestVersionOfWindows(json));
                case "/other/isupdate": return Authed(req, json, "code", s => store.RestIsUpdate(json));
                case "/api/common/istelsaren": return Authed(req, json, "ErrorCode", s => store.RestIsServer());
                case "/api/common/downloadfilesneedbyupdate": return Authed(req, json, "ErrorCode", s => store.RestUpdateFileList(json));
                case "/api/my/operatorname": return Authed(req, json, "code", s => store.RestOperatorName(s, json));
                case "/userupdate.action": return Authed(req, json, "code", s => store.RestUserUpdate(s, json));
                case "/upload.ashx": return Authed(req, json, "code", s => store.RestAvatarUpload(s, req, RawBody));
                case "/bandphone": return Authed(req, json, "errorCode", s => store.RestBandPhone(s, json));
                case "/checkphoneexist": return Authed(req, json, "errorCode", s => store.RestCheckPhone(json));
                case "/getverifycode": return Authed(req, json, "r", s => store.RestVerifyCode(s));
                case "/verifycreoandsendpwdupdateemail": return Authed(req, json, "r", s => store.RestPwdMail(s, json));
                case "/account/lock": return Authed(req, json, "code", s => store.RestLock(s, json, "lock"));
                case "/account/unlock": return Authed(req, json, "code", s => store.RestLock(s, json, "unlock"));
                case "/home/login": return Authed(req, json, "code", s => store.RestLock(s, json, "login"));
                case "/mrmessage/dochecknewmsg_withauth": return Authed(req, json, "code", s => store.RestNewNotices(s, json));
                case "/friend/addbyqrcode": return Authed(req, json, "code", s => Nested(store.RestFriend(s, json, "add", "code")));
                case "/friend/delete": return Authed(req, json, "code", s => Nested(store.RestFriend(s, json, "delete", "code")));
                case "/friend/sendfriendapply": return Authed(req, json, "code", s => store.RestFriend(s, json, "apply", "code"));
                case "/mrfriend/doinvitefriend_withauth": return Authed(req, json, "code", s => store.RestFriend(s, json, "invite", "code"));
                case "/mrfriend/doapplyaddfriend_withauth": return Authed(req, json, "code", s => store.RestFriend(s, json, "apply", "code"));
                case "/enterprise/createenterprisemember": return Authed(req, json, "code", s => store.RestFriend(s, json, "member", "code"));
                case "/api/sqlite/execute_sql":
                case "/api/mysql/execute_sql": return Authed(req, json, "code", s => store.RestSql(s, json));
                case "/sys_exceltemplate/home/doloaddatafromexcel": return Authed(req, json, "code", s => store.RestExcelImport(s, json));
                case "/api":
                case "/maingateway.ashx":
                case "/redirectserver": return Authed(req, json, "code", s => store.RestValue(s, json, "code"));
                case "/httprequesttoserver": return Authed(req, json, "code", s => store.RestValue(s, json, "code"));
                case "/callapi":
                case "/getinfo": return Authed(req, json, "error", s => store.RestValue(s, json, "error"));
                case "/api/post": return Authed(req, json, "errcode", s => store.RestValue(s, json, "errcode"));
                case "/files/file": return Authed(req, json, "errcode", s => store.RestPickedFile(req, RawBody));
                case "/api/wxclient/getinitconfig": return Authed(req, json, "ErrorCode", s => store.RestInitConfig(s));
                case "/api/wxclient/getrecentlist": return Authed(req, json, "ErrorCode", s => store.RestRecentList(s, json));
                case "/api/wxclient/getsystemsetting": return Authed(req, json, "ErrorCode", s => store.RestSystemSettings(s));
                case "/system/getoperatorclientoptions":
                case "/operator/getvisitorlistdata": return Authed(req, json, "errcode", s => store.RestParams(s));
                case "/group/addmember": return Authed(req, json, "code", s => store.RestGroup(s, json, "add"));
                case "/group/removemember": return Authed(req, json, "code", s => store.RestGroup(s, json, "remove"));
                case "/group/quit": return Authed(req, json, "code", s => store.RestGroup(s, json, "quit"));
                case "/api/save_system_parameters": return Authed(req, json, "code", s => store.RestSaveParams(s, json));
                case "/api/get_system_parameter":
                case "/api/get_system_parameters":
                case "/api/get_system_parameters_with_cpts": return Authed(req, json, "code", s => store.RestGetParams(s, json));
                case "/opennewform_verify": return Authed(req, json, "code", s => store.RestOpenForm(s, json));
                case "/chat/api/chat/getusermain": return Authed(req, json, "code", s => store.RestUserMain(s));
                case "/otheraction/configdepts": return Authed(req, json, "code", s => store.RestDepts(s));
                case "/otheraction/getodnstn":
                case "/selectsupporttld.action": return Authed(req, json, "code", s => store.RestValue(s, json, "code"));
            }

            // routes: webent (web-chat page and enterprise; their /api/web/*, /api/enterprise/* go through the channels' block)
            if (path.StartsWith("/h5/chat/"))
            {
                byte[] page = store.WebChatPage(path);
                FileType = "text/html; charset=utf-8";
                return page == null ? null : new JValue(page);
            }
            // routes: savefiles (settings uploads and pickers): the picked file kept in the
            // account's file log, its address handed back (JSSettings.ChooseFile ChooseFile1/2/6 {code, data}, JSSettings.UploadMaterial Upload
            // {errcode, obj}, JSSettings.PasswordSecurityQuestion GetAmtImg {success, name, filename, size, type, url}: Store.Savefiles.cs, JSSettings.SaveSettingsUpload
            // UploadFile: the file's fields, url among them)
            if (path.StartsWith("/api/info/chatupload")) return Authed(req, json, "code", s => store.RecordUpload(s, req, RawBody, "code", "data", f => f["url"]));
            if (path == "/api/attachment/upload") return Authed(req, json, "errcode", s => store.RecordUpload(s, req, RawBody, "errcode", "obj", f => f["url"]));
            if (path == "/file/uploadforwebuploader") return Authed(req, json, "code", s => store.WebUploaderUpload(s, req, RawBody));
            if (path == "/web" && req.QueryString["r"] == "/setting/set/upload") return Authed(req, json, "code", s => store.RecordUpload(s, req, RawBody, "code", "file", f => f)["file"]);

            // routes: security (login lock, devices, authorization codes, user list): the operator's
            // security settings {retCode, data} and devices {code, data} (JSSettings.ChangeLoginPhone, JSSettings.DeviceActive), the account's authorization
            // codes {code, data} (JSSettings.AuthCodeApp), its operators paged and the operator's settings {errcode, data} (JSSettings.PageListSetting; Store.Security.cs)
            switch (path)
            {
                case "/api/appsettingapi/settingchangeloginlock": return Authed(req, json, "retCode", s => store.LoginLock(s, json));
                case "/runtimeinfo/getnoactivebindpage": return Authed(req, json, "code", s => store.NoActiveDevices(s, json));
                case "/runtimeinfo/active": return Authed(req, json, "code", s => store.ActivateDevice(s, json));
                case "/cmdsyssettings/getfunctionauthcode": return Authed(req, json, "code", s => store.FunctionAuthCode(s, json));
                case "/api/user/getpagelist": return Authed(req, json, "errcode", s => store.UserPageList(s, json));
                case "/api/user/getcurrentusersetting": return Authed(req, json, "errcode", s => store.SettingsRead(s, json, "errcode", "data"));
            }

            // routes: fastsend (the quick-reply sends, JSMain.FastSendFaces.cs fastSend): the reply goes to the visitor
            // named acceptid as the operator's message, in its kind's content type, {code} (a multipart body on
            // /message/send_image is the face upload above)
            switch (path)
            {
                case "/message/send_txt": return Authed(req, json, "code", s => store.MediaSend(s, json, 0, "visitorid", "acceptid"));
                case "/message/send_image": return Authed(req, json, "code", s => store.MediaSend(s, json, 1, "visitorid", "acceptid"));
                case "/message/send_file": return Authed(req, json, "code", s => store.MediaSend(s, json, 2, "visitorid", "acceptid"));
                case "/message/send_phonetic": return Authed(req, json, "code", s => store.MediaSend(s, json, 4, "visitorid", "acceptid"));
                case "/message/send_image_txt_link": return Authed(req, json, "code", s => store.MediaSend(s, json, 6, "visitorid", "acceptid"));
                case "/message/send_appcard": return Authed(req, json, "code", s => store.MediaSend(s, json, 8, "visitorid", "acceptid"));
            }

            // routes: backup (history backup, group-chat settings, insurance list: Store.Backup.cs)
            switch (path)
            {
                case "/api/sql/backup_sql": return Authed(req, json, "code", s => store.Backup(s, req, json));
                case "/user/roombanned":
                case "/user/modifymessage": return Authed(req, json, "code", s => store.GroupSetting(s, "group", "Code", json));
                case "/systemset/verifymodify": return Authed(req, json, "code", s => store.GroupSetting(s, "verify", "code", json));
                case "/systemset/groupinvitemodify": return Authed(req, json, "code", s => store.GroupSetting(s, "groupinvite", "code", json));
                case "/insurance/getpaging": return Authed(req, json, "code", s => store.InsurancePage(s, json));
            }

            return null;
        }

        /// <summary>Runs the handler for a known sid, else answers in the caller's envelope with the texts SynchData.Polling.cs reacts to.</summary>
        private static JToken Authed(HttpListenerRequest req, JToken json, string style, Func<Store.OpSession, JToken> handler)
        {
            string sid = req.Headers["SID"] ?? req.Headers["X-SID"] ?? req.QueryString["sid"] ?? Str(json, "sid");
            int code;
            string text;
            Store.OpSession session = store.Authenticate(sid, out code, out text);
            return session == null ? Fail(style, code, text) : handler(session);
        }

        /// <summary>A reply whose data holds the code and data again (JSMain.GroupFriendViewer.cs reads data.code and data.data).</summary>
        private static JObject Nested(JObject r)
        {
            return new JObject { ["code"] = r["code"], ["error"] = r["error"], ["data"] = new JObject { ["code"] = r["code"], ["data"] = r["data"] } };
        }

        public static JObject Ok(JToken data)
        {
            return new JObject { ["ErrorCode"] = 0, ["Message"] = "", ["Data"] = data };
        }

        public static JObject Fail(string style, int code, string text)
        {
            switch (style)
            {
                case "code": return new JObject { ["code"] = code, ["error"] = text };
                case "errorcode": return new JObject { ["errorcode"] = code, ["errormsg"] = text };
                case "errcode": return new JObject { ["errcode"] = code, ["errmsg"] = text };
                default: return new JObject { ["ErrorCode"] = code, ["Message"] = text, ["Data"] = null };
            }
        }

        public static string Str(JToken json, string name)
        {
            JObject o = json as JObject;
            JToken t = o == null ? null : o[name];
            return t == null || t.Type == JTokenType.Null ? null : t.ToString();
        }
    }
}
