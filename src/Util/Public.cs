/*
 * Gives shared helpers: an error log line through LogHelper under "Error", string concatenation,
 * and file uploads for the weapp scenes. UpFileController asks the user for a file on the thread
 * of FSettings.Instance. It posts the file as a form field named "file" to a path under
 * Config.ServerURL, and turns the JSON reply into status, data and msg.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using LandaTix.Code.Common;
using LandaTix.Forms;

namespace LandaTix.Code.Util
{
    /// <summary>
    /// 日志与字符串 (Public.WriteLog, Public.StringHelper)
    /// </summary>
    public static class Public
    {
        public static class WriteLog
        {
            public static void WriteErrorLog(string text)
            {
                LogHelper.Log("Error", text);
            }
        }

        public static class StringHelper
        {
            public static string Append(params string[] parts)
            {
                return string.Concat(parts);
            }
        }
    }

    /// <summary>
    /// 小程序素材上传: the file the user picks goes to the server's /upload with the scene;
    /// status, data and msg come from the reply.
    /// </summary>
    public class UpFileController
    {
        public void UploadAppMaterial(object param, out int status, out string data, out string msg)
        {
            Upload(PickFile(FSettings.Instance), "/upload?scene=weapp_material", out status, out data, out msg);
        }

        public void UploadFileByOpen(int istmp, int thumb, out int status, out string data, out string msg)
        {
            // istmp and thumb go into the query as numbers, e.g. 1 and 0 give "&istmp=1&thumb=0".
            Upload(PickFile(FSettings.Instance), "/upload?scene=weapp&istmp=" + istmp + "&thumb=" + thumb, out status, out data, out msg);
        }

        private static string PickFile(Control owner)
        {
            // ShowDialog runs through owner.Invoke so the dialog opens on the owner's thread even
            // from a worker; Invoke waits, so the chosen name is read after it returns.
            using (OpenFileDialog dialog = new OpenFileDialog { Filter = Res.Setting.String84 })
                return (DialogResult)owner.Invoke(new Func<IWin32Window, DialogResult>(dialog.ShowDialog), owner) == DialogResult.OK ? dialog.FileName : null;
        }

        private static void Upload(string file, string path, out int status, out string data, out string msg)
        {
            // These defaults are what a cancelled pick returns: status -1, empty data and msg, and
            // no request sent.
            status = -1;
            data = "";
            msg = "";
            if (file == null)
                return;
            HttpResult result = HttpModule.HttpFormPost_WithAuth(Config.ServerURL + path, new List<FormItem> { new FormItem { Key = "file", Value = file, IsFile = true } });
            Newtonsoft.Json.Linq.JObject reply = result.JsonToObject<Newtonsoft.Json.Linq.JObject>();
            // status is the reply's "code" read by Check_Int, or -1 when no JSON object comes
            // back; data is "info" serialized compactly, so an object or array comes back as JSON
            // text.
            status = reply == null ? -1 : CheckData.Check_Int(reply["code"]);
            data = reply?["info"] == null ? "" : reply["info"].ToString(Newtonsoft.Json.Formatting.None);
            msg = CheckData.Check_String(reply?["msg"]);
        }
    }
}
