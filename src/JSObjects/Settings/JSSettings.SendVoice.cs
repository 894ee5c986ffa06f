/*
 * Records a voice clip, uploads it to the server and reports the outcome to the embedded browser
 * page. sendVoice switches to the UI thread to show a recorder dialog that writes a WAV file into
 * the voice cache folder. If that file exists and fits the size limit, a background delegate posts
 * it with authentication and parses the JSON reply. It then returns to the UI thread to call
 * either the page's named callback with the server's data or the page's error function. Cancelling
 * the dialog produces no script call at all.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using CefSharp;
using CefSharp.WinForms.Internals;
using LandaTix.Code.Common;
using LandaTix.Code.Enums;
using LandaTix.Forms;
using LandaTix.Res;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LandaTix.Code.JSObjects.Settings
{
    public partial class JSSettings
    {
        /// <summary>
        /// callback is placed into the script text as written, so the page must pass the name of a
        /// function it defines.
        /// </summary>
        public void sendVoice(int istmp, string callback)
        {
            this.parentForm.InvokeOnUiThreadIfRequired(delegate()
            {
                // A GUID-based name keeps each recording from overwriting an earlier one in the
                // shared cache folder.
                string filename = Path.Combine(Config.CacheVoiceDir, StringHelper.GetGuidLongString() + ".wav");
                FRecorder fRecorder = new FRecorder();
                fRecorder.ConfirmTxt = Setting.String79;
                fRecorder.OutPutFile = filename;
                int voicelength = 0;
                // Only an OK result with a file actually on disk continues; any other outcome ends
                // the call without notifying the page.
                if (fRecorder.ShowDialog() == DialogResult.OK && File.Exists(filename))
                {
                    voicelength = fRecorder.AudioLength;
                    FileInfo fileInfo = new FileInfo(filename);
                    if (fileInfo.Length <= Config.Voice_Size_Max)
                    {
                        // BeginInvoke runs the upload asynchronously, so the UI thread is not held
                        // during the HTTP post.
                        new Action(delegate()
                        {
                            try
                            {
                                string url = Config.ServerURL + "/User/EnterFile.ashx?istmp=" + istmp.ToString() + "&voicelength=" + voicelength.ToString();
                                List<FormItem> list = new List<FormItem>();
                                FormItem fileFormItem = new FormItem
                                {
                                    Value = filename,
                                    IsFile = true
                                };
                                list.Add(fileFormItem);
                                HttpResult httpResult = HttpModule.HttpFormPost_WithAuth(url, list);
                                bool success = false;
                                Newtonsoft.Json.Linq.JObject jData = null;
                                // Success needs HTTP 200, a body that parses to a JSON object, and
                                // an error code equal to success; anything else takes the error
                                // path.
                                if (httpResult.StatusCode == System.Net.HttpStatusCode.OK)
                                {
                                    jData = JsonConvert.DeserializeObject(httpResult.Html) as Newtonsoft.Json.Linq.JObject;
                                    if (jData != null)
                                    {
                                        EnumErrorCode error = (EnumErrorCode)CheckData.Check_Int(jData[Setting.String88]);
                                        if (error == EnumErrorCode.success)
                                        {
                                            success = true;
                                        }
                                    }
                                }
                                // ExecuteJavascript is called from the UI thread, so the result is
                                // marshalled back before touching the browser.
                                this.parentForm.InvokeOnUiThreadIfRequired(delegate()
                                {
                                    if (success)
                                    {
                                        // For example the page receives cb(2,{...},false); with
                                        // the server's "data" token serialized compactly.
                                        this.parentForm.ExecuteJavascript(callback + "(2," + JsonConvert.SerializeObject(jData["data"], Formatting.None) + ",false);");
                                        return;
                                    }
                                    // Serializing the message yields a quoted, escaped JavaScript
                                    // string literal.
                                    this.parentForm.ExecuteJavascript("EnterForm_Error(" + JsonConvert.SerializeObject(Setting.String52) + ",\"\");");
                                });
                            }
                            catch (Exception ex)
                            {
                                // An exception is logged and reported to the page as an error.
                                LogHelper.Log(Setting.String89 + ex.ToString());
                                this.parentForm.InvokeOnUiThreadIfRequired(delegate()
                                {
                                    this.parentForm.ExecuteJavascript("EnterForm_Error(" + JsonConvert.SerializeObject(Setting.String52) + ",\"\");");
                                });
                            }
                        }).BeginInvoke(null, null);
                    }
                    else
                    {
                        // Oversized recordings are reported straight away, since this code already
                        // runs on the UI thread.
                        this.parentForm.ExecuteJavascript("EnterForm_Error(" + JsonConvert.SerializeObject(Public.String43) + ",\"\");");
                    }
                }
            });
        }
    }
}
