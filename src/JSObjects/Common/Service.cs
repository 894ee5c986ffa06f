/*
 * Two routes reach the server's /api/weapp/ paths. WsService.Service takes a serialized Cmd, posts
 * its Content on a pool thread and hands the parsed reply to the settings form's page function
 * named by the command. WeAppController calls ChannelApi.PostObject with the body serialized to
 * JSON and splits the reply into status, data and msg. MainFrame's nested members lead to that
 * command service, and MainFrame.Invoke moves work onto the main form's UI thread.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Windows.Forms;
using LandaTix.Code.Common;
using LandaTix.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LandaTix.Code.JSObjects.Common
{
    /// <summary>
    /// 小程序服务的命令 (JSSettings.WeappFansMass.cs, JSSettings.WeappQrcodeWeb.cs): a command goes to the server's
    /// /api/weapp/&lt;name&gt; with its content; the reply goes to the settings page's function the
    /// command names (CallbackFun, else the command's name).
    /// </summary>
    public static class Service
    {
        /// <summary>
        /// WsService.Service does not read Source or Target.
        /// </summary>
        public enum Source
        {
            MainFrame,
            Weapp
        }

        public static class Cmds
        {
            public const string weappFetchKeyWordReply = "weappFetchKeyWordReply";
            public const string weappMassReady = "weappMassReady";
            public const string weappGetMass = "weappGetMass";
            public const string weappLoadMassDetail = "weappLoadMassDetail";
            public const string weappDelMass = "weappDelMass";
            public const string weappAddMassSend = "weappAddMassSend";
            public const string weappUpdateMassSend = "weappUpdateMassSend";
            public const string weappGetPush = "weappGetPush";
            public const string weappDelPush = "weappDelPush";
            public const string weappAddPushSend = "weappAddPushSend";
        }

        public class Cmd
        {
            public Cmd(string name)
            {
                Name = name;
            }

            public string Name { get; set; }
            public Source Source { get; set; }
            public Source Target { get; set; }
            public string Content { get; set; }
            public string CallbackFun { get; set; }

            /// <summary>
            /// Serializes every property, so the result can be passed straight back to
            /// WsService.Service.
            /// </summary>
            public string ToCommand()
            {
                return JsonConvert.SerializeObject(this, Formatting.None);
            }
        }

        public static class AlteTraWeAppService
        {
            /// <summary>
            /// 小程序二维码、推送与 SDK: each posts to /api/weapp/&lt;name&gt;; status, data and msg
            /// come from the reply.
            /// </summary>
            public class WeAppController
            {
                private static JObject Request(string name, object body, out int status, out string data, out string msg)
                {
                    // A null body is sent as null rather than as the text null.
                    JObject reply = ChannelApi.PostObject("/api/weapp/" + name, body == null ? null : JsonConvert.SerializeObject(body));
                    // status reads the status field, else code; a null reply gives -1.
                    status = reply == null ? -1 : CheckData.Check_Int(reply["status"] ?? reply["code"]);
                    // data is the compact JSON text of the data field, or empty when that field is
                    // absent.
                    data = reply?["data"] == null ? "" : reply["data"].ToString(Formatting.None);
                    msg = CheckData.Check_String(reply?["msg"]);
                    return reply;
                }

                /// <summary>
                /// The result fields are discarded, so the caller gets nothing back.
                /// </summary>
                public void UpdatePushSend(object param) { Request("weappUpdatePushSend", param, out _, out _, out _); }
                public void GetQRCode(object param, out int status, out string data, out string msg) { Request("weappGetQrcode", param, out status, out data, out msg); }
                public void AddQRCode(object param, out int status, out string msg) { Request("weappAddQrcode", param, out status, out _, out msg); }
                public void UpdQRCode(object param, out int status, out string msg) { Request("weappUpdQrcode", param, out status, out _, out msg); }
                public void DelQRCode(object param, out int status, out string msg) { Request("weappDelQrcode", param, out status, out _, out msg); }
                public void MoveQRCodeGroup(object param, out int status, out string msg) { Request("weappMoveQrcodeGroup", param, out status, out _, out msg); }
                public void GetQRCodeLog(object param, out int status, out string data, out string msg) { Request("weappGetQrcodeLog", param, out status, out data, out msg); }
                public void GetQRCodeGroupLog(object param, out int status, out string data, out string msg) { Request("weappGetQrcodeGroupLog", param, out status, out data, out msg); }
                public void GetQRCodeLogChart(object param, out int status, out string data, out string msg) { Request("weappGetQrcodeLogChart", param, out status, out data, out msg); }

                /// <summary>
                /// 下载小程序 SDK: the server's SDK file saved where the user picks.
                /// </summary>
                public void DownloadWeAppSDK(object param)
                {
                    using (SaveFileDialog dialog = new SaveFileDialog { Filter = "ZIP(*.zip)|*.zip", FileName = "weapp-sdk.zip" })
                    {
                        // Cancelling the dialog downloads nothing.
                        if (dialog.ShowDialog(FSettings.Instance) != DialogResult.OK)
                            return;
                        // Downloads synchronously, blocking the calling thread until the file is
                        // saved.
                        using (WebClient client = new WebClient())
                            client.DownloadFile(Config.ServerURL + "/api/weapp/sdk", dialog.FileName);
                    }
                }
            }
        }
    }

    /// <summary>
    /// 主窗口的浏览器与其命令服务 (Config.MainFrame.MainFrmBrowserCtrl.App.wsService)
    /// </summary>
    public class MainFrmBrowserCtrl
    {
        /// <summary>
        /// App and its wsService are created once with their owner and never replaced.
        /// </summary>
        public readonly MainFrmApp App = new MainFrmApp();
    }

    public class MainFrmApp
    {
        public readonly WsService wsService = new WsService();
    }

    public class WsService
    {
        public void Service(string command)
        {
            // Parsing happens on the caller's thread, so malformed JSON throws to the caller.
            LandaTix.Code.JSObjects.Common.Service.Cmd cmd = JsonConvert.DeserializeObject<LandaTix.Code.JSObjects.Common.Service.Cmd>(command);
            // The request runs on a pool thread so the caller is not blocked; exceptions there
            // never reach the caller.
            System.Threading.Tasks.Task.Run(() =>
            {
                string reply = ChannelApi.Post("/api/weapp/" + cmd.Name, cmd.Content);
                FSettings form = FSettings.Instance;
                if (form != null)
                    form.JScript.TriggerJsCallback(string.IsNullOrEmpty(cmd.CallbackFun) ? cmd.Name : cmd.CallbackFun, JsonConvert.DeserializeObject(reply));
            });
        }
    }

    /// <summary>
    /// 主窗口: runs on its UI thread; holds the browser control of the command service.
    /// </summary>
    public class MainFrame
    {
        public readonly MainFrmBrowserCtrl MainFrmBrowserCtrl = new MainFrmBrowserCtrl();

        public void Invoke(Action action)
        {
            // Prefers the open form named FMain, else the settings form; with neither, the action
            // runs on the current thread.
            Form main = Application.OpenForms["FMain"] ?? FSettings.Instance;
            // Invoke blocks until the UI thread has run the action.
            if (main != null && main.InvokeRequired)
                main.Invoke(action);
            else
                action();
        }
    }
}
