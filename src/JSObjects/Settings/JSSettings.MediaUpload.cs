/*
 * Uploads a chosen media file. It reads the file's duration, posts the file with authentication to
 * a server URL that carries the temporary flag and the duration, and then reports back to the
 * page. On the UI thread it runs either the given callback with the returned data or a localized
 * failure script.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Windows.Forms;
using CefSharp.WinForms.Internals;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using LandaTix.Code.Enums;
using LandaTix.Code.Common;

namespace LandaTix.Code.JSObjects.Settings
{
    public partial class JSSettings
    {
        /// <summary>
        /// 上传音视频文件
        /// </summary>
        /// <param name="ofd"></param>
        /// <param name="istmp"></param>
        /// <param name="callback"></param>
        private void UploadMediaFile(OpenFileDialog ofd, bool istmp, string callback)
        {
            bool success = false;
            JObject jData = null;
            try
            {
                string filepath = ofd.FileName;
                VAEncoder encoder = new VAEncoder();
                VAFile file = new VAFile(filepath);
                encoder.GetMediaInfo(file);
                TimeSpan duration = file.Duration;
                // Partial seconds round up, so 12.3 s becomes 13, and the server receives whole
                // seconds.
                int seconds = (int)Math.Ceiling(duration.TotalSeconds);
                string url = string.Concat(new string[] { Config.ServerURL, "", istmp.ToString(), "", seconds.ToString() });

                List<FormItem> items = new List<FormItem>();
                items.Add(new FormItem() { Value = filepath, IsFile = true });
                HttpResult result = HttpModule.HttpFormPost_WithAuth(url, items);

                if (result.StatusCode == HttpStatusCode.OK)
                {
                    jData = JsonConvert.DeserializeObject((string)result.Html) as JObject;
                    if (jData != null)
                    {
                        // Only a parsed JSON object whose code field maps to success counts. A
                        // non-OK status, a non-object body or any other code leaves success false.
                        EnumErrorCode code = (EnumErrorCode)CheckData.Check_Int(jData[""]);
                        if (code == EnumErrorCode.success)
                        {
                            success = true;
                        }
                    }
                }

                // The script must run on the UI thread, and the lambda reads the success and jData
                // values captured above.
                this.parentForm.InvokeOnUiThreadIfRequired(() =>
                {
                    if (success)
                    {
                        this.parentForm.ExecuteJavascript(callback + "" + JsonConvert.SerializeObject(jData[""], Formatting.None) + "");
                    }
                    else
                    {
                        this.parentForm.ExecuteJavascript("" + Res.Setting.String52 + "");
                    }
                });
            }
            catch (Exception ex)
            {
                // An exception skips the UI call entirely, so neither the callback nor the failure
                // script runs.
                LogHelper.Log("" + ex.ToString());
            }
        }
    }
}
