/*
 * The FromJson methods parse the page's JSON and look the visitor up in the session cache,
 * returning silently when it is not cached. They then hand each path to an action the caller
 * supplies, so the caller decides how to send it. The Zip variants first pack two or more paths
 * into a temporary zip. SendFile, SendImageObj and the link senders make the actual upload and
 * send calls. The send calls' results are never read, and only SendFile logs a failed upload.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using LandaTix.Code.Common;
using LandaTix.Code.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LandaTix.Code.HTMLGUI
{
    /// <summary>
    /// 发送接口: the page's file, voice, screenshot and link sends. The page gives
    /// {visitorid, files:[path,…]} (voices: {visitorid, files:[{path, playlength}]}); each file is
    /// uploaded (multipart) and sent to the visitor as SendFile/SendVoice/SendImage.
    /// </summary>
    public static class SendAPI
    {
        private static SessionItem ReadSession(JObject obj)
        {
            // Null when the visitor is not in the cache; every caller then returns without doing
            // anything.
            return SessionCacheManager.GetSessionItem(CheckData.Check_String(obj["visitorid"]));
        }

        private static List<JToken> ReadFiles(JObject obj)
        {
            // A missing or non-array files field gives an empty list, so the loops below do
            // nothing.
            return obj["files"] is JArray ? ((JArray)obj["files"]).ToList() : new List<JToken>();
        }

        /// <summary>
        /// 合并转发文件: several files go as one zip (second callback), a single one as itself.
        /// </summary>
        public static void ZipUploadFilesFromJson(string json, Action<SessionItem, string, string> single, Action<SessionItem, string> zipped)
        {
            JObject obj = JObject.Parse(json);
            SessionItem session = ReadSession(obj);
            List<string> files = ReadFiles(obj).Select(t => CheckData.Check_String(t)).ToList();
            if (session == null || files.Count == 0) return;
            if (files.Count == 1)
            {
                // One file goes through single with a null third argument and is not zipped.
                single(session, files[0], null);
                return;
            }
            // A new GUID name per call, so two sends never write the same zip.
            string zipfile = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".zip");
            // The first file's folder is passed as the third argument; when ZipFile returns false,
            // neither callback runs.
            if (ZipHelper.ZipFile(zipfile, files.ToArray(), Path.GetDirectoryName(files[0])))
            {
                zipped(session, zipfile);
            }
        }

        /// <summary>
        /// 逐个转发文件
        /// </summary>
        public static void UploadFilesFromJson(string json, Action<SessionItem, string> each)
        {
            JObject obj = JObject.Parse(json);
            SessionItem session = ReadSession(obj);
            if (session == null) return;
            // Paths are handed on in the page's order; an action that throws stops the rest.
            foreach (JToken t in ReadFiles(obj)) each(session, CheckData.Check_String(t));
        }

        /// <summary>
        /// 合并转发语音
        /// </summary>
        public static void ZipUploadVoicesFromJson(string json, Action<SessionItem, string, string, int> single, Action<SessionItem, string, int> zipped)
        {
            JObject obj = JObject.Parse(json);
            SessionItem session = ReadSession(obj);
            List<JToken> voices = ReadFiles(obj);
            if (session == null || voices.Count == 0) return;
            if (voices.Count == 1)
            {
                // A single voice keeps its own play length and is not zipped.
                single(session, CheckData.Check_String(voices[0]["path"]), null, CheckData.Check_Int(voices[0]["playlength"]));
                return;
            }
            string[] files = voices.Select(v => CheckData.Check_String(v["path"])).ToArray();
            string zipfile = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".zip");
            if (ZipHelper.ZipFile(zipfile, files, Path.GetDirectoryName(files[0])))
            {
                // The zip carries the summed play length, so voices of 3 and 5 give 8.
                zipped(session, zipfile, voices.Sum(v => CheckData.Check_Int(v["playlength"])));
            }
        }

        /// <summary>
        /// 逐个转发语音
        /// </summary>
        public static void UploadVoicesFromJson(string json, Action<SessionItem, string, int> each)
        {
            JObject obj = JObject.Parse(json);
            SessionItem session = ReadSession(obj);
            if (session == null) return;
            // Each voice keeps its own path and play length.
            foreach (JToken v in ReadFiles(obj)) each(session, CheckData.Check_String(v["path"]), CheckData.Check_Int(v["playlength"]));
        }

        /// <summary>
        /// 上传并发送文件: with a play length it goes as a voice.
        /// </summary>
        public static void SendFile(string file, SessionItem session, int? playlength, int isnote = 0)
        {
            // The upload comes first; only the url it returns lets the send call go ahead.
            HttpResult upload = HttpModule.HttpFormPost_WithAuth(Config.ServerURL + "/InterfaceForChat/Upload.ashx", new List<FormItem> { new FormItem { Key = "file", Value = file, IsFile = true } });
            JObject up = JsonConvert.DeserializeObject<JObject>(upload.Html);
            string url = up == null ? string.Empty : CheckData.Check_String(up["url"]);
            // A missing url, or a reply that parses to null, logs the upload's body and sends
            // nothing.
            if (string.IsNullOrEmpty(url))
            {
                LogHelper.Log("上传文件失败:" + file + " " + upload.Html);
                return;
            }
            // Length is the local file's size in bytes, read after the upload.
            long length = new FileInfo(file).Length;
            // playlength decides the endpoint: any value, even zero, sends a voice, while null
            // sends a file with its name and the server's savename.
            if (playlength.HasValue)
            {
                // taskid carries the visitor id; clientmsgid is new for every send.
                HttpModule.HttpPost_WithAuth(Config.ServerURL + "/InterfaceForChat/SendVoice.ashx?", new { operatorid = Config.OperatorID.ToString(), clientmsgid = Guid.NewGuid().ToString("N"), url = url, playlength = playlength.Value, length = length, accessway = session.accessway, taskid = session.visitorid, isnote = isnote });
            }
            else
            {
                HttpModule.HttpPost_WithAuth(Config.ServerURL + "/InterfaceForChat/SendFile.ashx?", new { operatorid = Config.OperatorID.ToString(), clientmsgid = Guid.NewGuid().ToString("N"), url = url, name = Path.GetFileName(file), savename = CheckData.Check_String(up["savename"]), length = length, accessway = session.accessway, taskid = session.visitorid, isnote = isnote });
            }
        }

        /// <summary>
        /// 执行发送: a failure is logged, then handed to onError when given.
        /// </summary>
        public static void ChatExecute(Action action, Action onSuccess, Action<Exception> onError)
        {
            try
            {
                // onSuccess runs only if action returns normally; an exception thrown by onSuccess
                // itself is also logged and passed to onError.
                action();
                onSuccess?.Invoke();
            }
            catch (Exception ex)
            {
                LogHelper.Log("发送异常:" + ex.ToString());
                onError?.Invoke(ex);
            }
        }

        /// <summary>
        /// 截屏: the primary screen as an image.
        /// </summary>
        public static void SpawnScreenShotWindow(Action<Image> onShot)
        {
            // Captures only the primary screen's bounds, so other monitors are left out.
            Rectangle bounds = Screen.PrimaryScreen.Bounds;
            Bitmap bmp = new Bitmap(bounds.Width, bounds.Height);
            using (Graphics g = Graphics.FromImage(bmp))
            {
                g.CopyFromScreen(bounds.Location, Point.Empty, bounds.Size);
            }
            // The bitmap is not disposed here; onShot receives it and owns it.
            onShot(bmp);
        }

        /// <summary>
        /// 发送图片对象: to the conversation open on the page.
        /// </summary>
        public static void SendImageObj(Image img)
        {
            // Sends to the visitor of AppGlobal.CurrentSelected; when that visitor is not cached,
            // the image is neither saved nor sent.
            SessionItem session = SessionCacheManager.GetSessionItem(AppGlobal.CurrentSelected);
            if (session == null) return;
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".png");
            // The image is saved as a PNG under a new temporary name because the upload posts a
            // file path, not image bytes.
            img.Save(file, ImageFormat.Png);
            HttpResult upload = HttpModule.HttpFormPost_WithAuth(Config.ServerURL + "/InterfaceForChat/Upload.ashx", new List<FormItem> { new FormItem { Key = "file", Value = file, IsFile = true } });
            JObject up = JsonConvert.DeserializeObject<JObject>(upload.Html);
            // A reply that parses to null ends the send without a log.
            if (up == null) return;
            // The uploaded url serves as both the image and its thumbnail.
            HttpModule.HttpPost_WithAuth(Config.ServerURL + "/InterfaceForChat/SendImage.ashx?", new { operatorid = Config.OperatorID.ToString(), clientmsgid = Guid.NewGuid().ToString("N"), url = CheckData.Check_String(up["url"]), thumburl = CheckData.Check_String(up["url"]), accessway = session.accessway, taskid = session.visitorid });
        }

        /// <summary>
        /// 发送图文链接: {visitorid, linkurl, imgurl, title, description}
        /// </summary>
        public static void SendImgTxtLinkObj(string json, int isnote = 0)
        {
            JObject obj = JObject.Parse(json);
            // Wraps the single link object in an array so the multi-link sender handles both
            // cases; the visitorid field travels inside the link.
            SendImgTxtLinksObj(CheckData.Check_String(obj["visitorid"]), new JArray(obj).ToString(), isnote);
        }

        /// <summary>
        /// 发送多条图文链接: a JSON array of links to one visitor.
        /// </summary>
        public static void SendImgTxtLinksObj(string visitorid, string json, int isnote = 0)
        {
            SessionItem session = SessionCacheManager.GetSessionItem(visitorid);
            if (session == null) return;
            // One send call per entry, each with a new clientmsgid; an empty array sends nothing.
            foreach (JToken link in JArray.Parse(json))
            {
                HttpModule.HttpPost_WithAuth(Config.ServerURL + "/InterfaceForChat/SendImgTxtLink.ashx", new { operatorid = Config.OperatorID.ToString(), clientmsgid = Guid.NewGuid().ToString("N"), linkurl = CheckData.Check_String(link["linkurl"]), imgurl = CheckData.Check_String(link["imgurl"]), title = CheckData.Check_String(link["title"]), description = CheckData.Check_String(link["description"]), accessway = session.accessway, taskid = session.visitorid, isnote = isnote });
            }
        }
    }
}
