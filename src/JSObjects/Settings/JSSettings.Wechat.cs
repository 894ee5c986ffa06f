using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using CefSharp.WinForms.Internals;
using LandaTix.Code.Common;
using LandaTix.Forms;
using Newtonsoft.Json.Linq;

namespace LandaTix.Code.JSObjects.Settings
{
    /// <summary>
    /// 公众号海报、推广码、带参二维码与推送 (JSSettings.14.cs): each request goes to the server's
    /// /mpapi/&lt;name&gt; and its reply to the page function the page named.
    /// </summary>
    public partial class JSSettings
    {
        // 打开着的设置窗口的接口
        internal static JSSettings Instance
        {
            get { return FSettings.Instance == null ? null : new JSSettings(FSettings.Instance); }
        }

        internal void OnwechatUpdPosterTemplate(Form form, string callback, string json)
        {
            WechatRequest(form, "wechatUpdPosterTemplate", callback, json);
        }

        internal void OnwechatDelPosterTemplate(Form form, string callback, string json)
        {
            WechatRequest(form, "wechatDelPosterTemplate", callback, json);
        }

        internal void OnwechatUpdTemplateByGroupId(Form form, string callback, string json)
        {
            WechatRequest(form, "wechatUpdTemplateByGroupId", callback, json);
        }

        internal void OnwechatGetFansPoster(Form form, string callback, string json)
        {
            WechatRequest(form, "wechatGetFansPoster", callback, json);
        }

        internal void OnwechatGetPosterLog(Form form, string callback, string json)
        {
            WechatRequest(form, "wechatGetPosterLog", callback, json);
        }

        internal void OnwechatGetCode(Form form, string callback, string json)
        {
            WechatRequest(form, "wechatGetCode", callback, json);
        }

        internal void OnwechatAddCode(Form form, string callback, string json)
        {
            WechatRequest(form, "wechatAddCode", callback, json);
        }

        internal void OnwechatUpdCode(Form form, string callback, string json)
        {
            WechatRequest(form, "wechatUpdCode", callback, json);
        }

        internal void OnwechatDelCode(Form form, string callback, string json)
        {
            WechatRequest(form, "wechatDelCode", callback, json);
        }

        internal void OnwechatUpdCodeByGroupId(Form form, string callback, string json)
        {
            WechatRequest(form, "wechatUpdCodeByGroupId", callback, json);
        }

        internal void OnwechatGetCodeLog(Form form, string callback, string json)
        {
            WechatRequest(form, "wechatGetCodeLog", callback, json);
        }

        internal void OnwechatGetQrcode(Form form, string callback, string json)
        {
            WechatRequest(form, "wechatGetQrcode", callback, json);
        }

        internal void OnwechatAddQrcode(Form form, string callback, string json)
        {
            WechatRequest(form, "wechatAddQrcode", callback, json);
        }

        internal void OnwechatUpdQrcode(Form form, string callback, string json)
        {
            WechatRequest(form, "wechatUpdQrcode", callback, json);
        }

        internal void OnwechatDelQrcode(Form form, string callback, string json)
        {
            WechatRequest(form, "wechatDelQrcode", callback, json);
        }

        internal void OnwechatUpdQrcodeByGroupId(Form form, string callback, string json)
        {
            WechatRequest(form, "wechatUpdQrcodeByGroupId", callback, json);
        }

        internal void OnwechatGetQrcodeLog(Form form, string callback, string json)
        {
            WechatRequest(form, "wechatGetQrcodeLog", callback, json);
        }

        internal void OnwechatGetPush(Form form, string callback, string json)
        {
            WechatRequest(form, "wechatGetPush", callback, json);
        }

        internal void OnwechatAddPush(Form form, string callback, string json)
        {
            WechatRequest(form, "wechatAddPush", callback, json);
        }

        internal void OnwechatExportPoster(Form form, JObject obj)
        {
            ExportList(form, "/mpapi/wechatGetPosterLog", obj);
        }

        internal void OnwechatExportCode(Form form, JObject obj)
        {
            ExportList(form, "/mpapi/wechatGetCodeLog", obj);
        }

        internal void OnwechatExportQrcode(Form form, JObject obj)
        {
            ExportList(form, "/mpapi/wechatGetQrcodeLog", obj);
        }

        private static void WechatRequest(Form form, string name, string callback, string json)
        {
            try
            {
                string reply = ChannelApi.Post("/mpapi/" + name, json);
                FSettings settings = form as FSettings;
                if (settings != null && !string.IsNullOrEmpty(callback))
                    settings.InvokeOnUiThreadIfRequired(() => settings.ExecuteJavascript(callback + "(" + reply + ");"));
            }
            catch (Exception ex)
            {
                LogHelper.Log(name, ex.ToString());
            }
        }

        // 导出: the list the server gives for the page's filter, saved as a CSV file the user picks
        private static void ExportList(Form form, string path, JObject obj)
        {
            JObject reply = ChannelApi.PostObject(path, obj.ToString());
            JArray rows = reply == null ? null : (reply["data"] as JArray ?? reply["data"]?["list"] as JArray);
            if (rows == null || rows.Count == 0)
            {
                LogHelper.Log("ExportList:" + path, reply?.ToString());
                return;
            }
            using (SaveFileDialog dialog = new SaveFileDialog { Filter = "CSV(*.csv)|*.csv", FileName = path.Split('/').Last() + ".csv" })
            {
                if (dialog.ShowDialog(form) != DialogResult.OK)
                    return;
                string[] columns = rows.OfType<JObject>().SelectMany(r => r.Properties().Select(p => p.Name)).Distinct().ToArray();
                StringBuilder csv = new StringBuilder(string.Join(",", columns)).AppendLine();
                foreach (JObject row in rows.OfType<JObject>())
                    csv.AppendLine(string.Join(",", columns.Select(c => "\"" + (row[c]?.ToString() ?? "").Replace("\"", "\"\"") + "\"")));
                File.WriteAllText(dialog.FileName, csv.ToString(), Encoding.UTF8);
            }
        }
    }
}
