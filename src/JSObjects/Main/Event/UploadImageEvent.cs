using CefSharp;
using LandaTix.Code.Common;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace LandaTix.Code.JSObjects.Main.Event
{
    /// <summary>
    /// 上传图片: runs on the UI thread (it opens the file dialog); the chosen image is posted as a
    /// form like the other session uploads (Form1), with istmp and thumb, and the server's reply
    /// goes to the callback.
    /// </summary>
    public class UploadImageEvent
    {
        public void execute(int thumb, int istmp, IJavascriptCallback callback)
        {
            try
            {
                OpenFileDialog ofd = new OpenFileDialog();
                ofd.Filter = Res.Setting.String17;
                // Cancelling uploads nothing and the page gets no reply.
                if (ofd.ShowDialog() != DialogResult.OK) return;

                string url = Config.ServerURL + "/api/session/upload_image";
                List<FormItem> form_data_list = new List<FormItem>()
                {
                    new FormItem() { Value = ofd.FileName, IsFile = true },
                    new FormItem() { Key = "istmp", Value = istmp.ToString() },
                    new FormItem() { Key = "thumb", Value = thumb.ToString() },
                };
                HttpResult result = HttpModule.HttpFormPost_WithAuth(url, form_data_list);

                JObject data = null;
                if (result.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    data = JsonConvert.DeserializeObject(result.Html) as JObject;
                }
                callback.ExecuteAsync((data ?? new JObject { ["code"] = -1 }).ToString(Formatting.None));
            }
            catch (Exception ex)
            {
                LogHelper.Log("UploadImageEvent -> execute 報錯： " + ex.ToString());
            }
        }
    }
}
