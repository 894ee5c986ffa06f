/*
 * Lets the browser page upload a user avatar image or a recorded voice clip to the server. Each
 * method first shows a modal dialog on the UI thread through parentForm.Invoke, then queues the
 * HTTP form post on the thread pool. The reply counts as a success only when the status is OK and
 * its code field maps to EnumErrorCode.success. The result then goes back to the UI thread. On
 * success the reply's data field is passed to the page callback as JSON; on failure a script runs
 * on a form instead.
 */
using CefSharp;
using CefSharp.WinForms.Internals;
using LandaTix.Code.Common;
using LandaTix.Code.Enums;
using LandaTix.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Windows.Forms;

namespace LandaTix.Code.JSObjects.Settings
{
    public partial class JSSettings
    {
        #region 上传头像
        /// <summary>
        /// 上传头像
        /// </summary>
        public void upload_avatar(int istmp, bool thumb, IJavascriptCallback callback)
        {
            OpenFileDialog ofd = new OpenFileDialog();
            ofd.Filter = Res.Setting.String17;
            // The picker runs on the UI thread before any work is queued. Cancelling returns
            // with no callback and no page message.
            if ((DialogResult)parentForm.Invoke(new Func<DialogResult>(ofd.ShowDialog)) != DialogResult.OK) return;
            // The lambda captures ofd and reads its FileName on the worker thread, after the
            // dialog has closed.
            System.Threading.ThreadPool.QueueUserWorkItem((o) =>
            {
                try
                {
                    bool success = false;
                    JObject jData = null;
                    string filename = ofd.FileName;

                    // The flag is sent as text, so thumb gives is_thumb=True or is_thumb=False,
                    // for example tmp=1&is_thumb=True.
                    string url = string.Concat(Config.ServerURL, "/api/users/avatar?tmp=",
                                                                istmp.ToString(), "&is_thumb=",
                                                                thumb.ToString());
                    List<FormItem> postItem = new List<FormItem>();

                    // One file item is posted. Value holds the local path and IsFile marks it as a
                    // file rather than a text field.
                    FormItem fi = new FormItem();
                    fi.Value = filename;
                    fi.IsFile = true;
                    postItem.Add(fi);

                    HttpResult hr = HttpModule.HttpFormPost_WithAuth(url, postItem);
                    if (hr.StatusCode == HttpStatusCode.OK)
                    {
                        // The cast with as yields null when the body is a JSON array or a
                        // primitive, which leaves success false.
                        jData = JsonConvert.DeserializeObject(hr.Html) as JObject;
                        if (jData != null)
                        {
                            // Check_Int turns the code field into an int before the enum cast.
                            EnumErrorCode code = (EnumErrorCode)CheckData.Check_Int(jData[Res.Server.int_1]);
                            if (code == EnumErrorCode.success) success = true;
                        }
                    }

                    // success and jData are only read inside this UI-thread delegate. jData is
                    // non-null whenever success is true.
                    parentForm.InvokeOnUiThreadIfRequired(() =>
                    {
                        if (success)
                        {
                            callback.ExecuteAsync(JsonConvert.SerializeObject(jData[Res.Server.data]));
                        }
                        else
                        {
                            // A non-OK status, an unparsable body and a non-success code all end
                            // here, and the callback is not invoked.
                            parentForm.ExecuteJavascript(string.Concat(Res.Server.int_102950, Res.Setting.String52, Res.Server.int_19316));
                        }
                    });
                }
                catch (Exception e)
                {
                    // An exception is logged and the page receives no callback.
                    LogHelper.Log(Res.Server.int_112620 + e.ToString());
                }
            });
        }
        #endregion

        #region 上传语音
        
        /// <summary>
        /// 上传语音
        /// </summary>
        public void upload_voice(int istmp, IJavascriptCallback callback)
        {
            int voicelength = 0;
            // Each call writes to a new file in the voice cache directory, named from a fresh GUID
            // string.
            string filename = Path.Combine(Config.CacheVoiceDir, LandaTix.Code.Common.StringHelper.GetGuidLongString() + Res.Server.int_82232);
            FRecorder frec = new FRecorder();
            frec.ConfirmTxt = Res.Setting.String79;
            frec.OutPutFile = filename;
            if ((DialogResult)parentForm.Invoke(new Func<DialogResult>(frec.ShowDialog)) == DialogResult.OK)
            {
                // If the recorder returns OK but no file was written, the method ends without any
                // message to the page.
                if (!System.IO.File.Exists(filename))
                {
                    return;
                }

                // AudioLength is read here, before the work is queued, and travels to the server
                // as the length query value.
                voicelength = frec.AudioLength;

                FileInfo fileInfo = new FileInfo(filename);
                // A file larger than Config.Voice_Size_Max is rejected before any upload and a
                // message script runs; a file of exactly the limit passes.
                if (fileInfo.Length > Config.Voice_Size_Max)
                {
                    parentForm.ExecuteJavascript(string.Concat(Res.Server.int_102950, LandaTix.Res.Public.String43, Res.Server.int_19316));
                    return;
                }
            }
            else
            {
                // Cancelling the recorder returns with no callback.
                return;
            }

            System.Threading.ThreadPool.QueueUserWorkItem((o) =>
            {
                try
                {
                    bool success = false;
                    JObject jData = null;
                    string url = string.Concat(Config.ServerURL, "/api/users/voice?tmp=", istmp.ToString(), "&length=", voicelength.ToString());
                    List<FormItem> postItem = new List<FormItem>();

                    FormItem fi = new FormItem();
                    fi.Value = filename;
                    fi.IsFile = true;
                    postItem.Add(fi);

                    HttpResult hr = HttpModule.HttpFormPost_WithAuth(url, postItem);
                    if (hr.StatusCode == HttpStatusCode.OK)
                    {
                        jData = JsonConvert.DeserializeObject(hr.Html) as JObject;
                        if (jData != null)
                        {
                            EnumErrorCode code = (EnumErrorCode)CheckData.Check_Int(jData[Res.Server.int_1]);
                            if (code == EnumErrorCode.success) success = true;
                        }
                    }
                    parentForm.InvokeOnUiThreadIfRequired(() =>
                    {
                        if (success)
                        {
                            callback.ExecuteAsync(JsonConvert.SerializeObject(jData[Res.Server.data]));
                        }
                        else
                        {
                            // Unlike the avatar path, this failure path runs its script through
                            // FSettings.Instance, passing null as the first argument.
                            FSettings.Instance.ExecuteJavascript(Res.Setting.String52 +
                                                                 string.Concat("(null, ", LandaTix.Res.Public.String43, ")"));
                        }
                    });
                }
                catch (Exception e)
                {
                    // The exception is logged with a different prefix from the avatar path, and
                    // the page receives no callback.
                    LandaTix.Code.Common.LogHelper.Log(Res.Server.int_112782 + e.ToString());
                }
            });
        }
        #endregion 
    }
}
