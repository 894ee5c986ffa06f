/*
 * Two methods called from page script do their work on background delegates and report back
 * through the parent form on its UI thread. SaveSettings parses a JSON array and passes it to
 * SaveSystemSettings. It reads the error code from the reply, shows a success or failure message
 * and calls the script callback with the original arguments. UploadFile shows a file dialog on the
 * UI thread, then posts the chosen file with a second background delegate. It then calls the named
 * script function with the returned url and a success flag.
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
using System.Net;
using System.Web;

namespace LandaTix.Code.JSObjects.Settings
{
    public partial class JSSettings
    {
        public void SaveSettings(string jsarray, string op, IJavascriptCallback callback)
        {
            // BeginInvoke runs the delegate on a thread-pool thread, so the call from the page
            // returns at once.
            new Action(() =>
            {
                try
                {
                    var json = JsonConvert.DeserializeObject<JArray>(jsarray);
                    // Input that deserializes to null ends here with no message and no callback.
                    if (json == null)
                    {
                        return;
                    }

                    var res = this.SaveSystemSettings(((JToken)json).ToObject<List<object>>());

                    JObject j = null;

                    // Starting at error means a non-OK status or a body that is not a JSON object
                    // is both reported as failure.
                    EnumErrorCode code = EnumErrorCode.error;

                    if (res.StatusCode == HttpStatusCode.OK)
                    {
                        j = JsonConvert.DeserializeObject(res.Html) as JObject;

                        bool bl = j != null;

                        if (bl)
                        {
                            // The numeric field is cast to EnumErrorCode, and only
                            // EnumErrorCode.success counts as success below.
                            code = (EnumErrorCode)CheckData.Check_Int(j[Res.Public.String11262]);
                        }
                    }

                    // Script can only be executed from the UI thread, so both the message and the
                    // callback are marshalled there.
                    parentForm.InvokeOnUiThreadIfRequired(() =>
                    {
                        if (code != EnumErrorCode.success)
                        {
                            parentForm.ExecuteJavascript("Public.SM500('" + Res.Public.String33 + "')");
                        }
                        else
                        {
                            parentForm.ExecuteJavascript("Public.SM200('" + Res.Public.String34 + "')");
                        }

                        // The callback gets jsarray and op unchanged plus the integer code, so the
                        // page can tell which save finished.
                        callback.ExecuteAsync(jsarray, op, (int)code);
                    });
                }
                catch (Exception e)
                {
                    // After an exception only this log entry is written, and no message or
                    // callback reaches the page.
                    LogHelper.Log("保存设置值出错：" + e.ToString());
                }
            }).BeginInvoke(null, null);
        }

        public void UploadFile(string jsarray, string op, string callback)
        {
            // These two values become query flags: op "file" sends v=1&thumb=0, op "image" sends
            // v=0&thumb=1, and any other op sends both as 0.
            var istmp = 0;
            var thumb = 0;

            if (op == "file")
            {
                istmp = 1;
            }
            else if (op == "image")
            {
                thumb = 1;
            }

            new Action(() =>
            {
                var ofd = new System.Windows.Forms.OpenFileDialog();
                ofd.Filter = Res.Setting.String17;

                // ShowDialog runs through parentForm.Invoke on the UI thread and blocks this
                // worker until the dialog closes; if the user cancels, nothing further happens.
                var b = (System.Windows.Forms.DialogResult)parentForm.Invoke(new Func<System.Windows.Forms.DialogResult>(ofd.ShowDialog)) == System.Windows.Forms.DialogResult.OK;

                if (b)
                {
                    // The upload runs on a second background delegate, so the network call is not
                    // made on the dialog worker.
                    new Action(() =>
                    {
                        try
                        {
                            var formUpload = Config.ServerURL
                          + "/web/?r=/setting/set/upload&v=" + istmp + "&thumb=" + thumb;

                            var fileName = ofd.FileName;

                            var fem = new System.Collections.Generic.List<FormItem>();

                            var item = new FormItem()
                            {
                                Value = fileName,
                                IsFile = true
                            };

                            fem.Add(item);

                            var res = HttpModule.HttpFormPost_WithAuth(formUpload, fem);

                            var success = false;
                            JObject jData = null;

                            if (res.StatusCode == HttpStatusCode.OK)
                            {
                                jData = JsonConvert.DeserializeObject(res.Html) as JObject;

                                if (jData != null)
                                {
                                    var code = (EnumErrorCode)CheckData.Check_Int(jData[Res.Public.String11262]);

                                    if (code == EnumErrorCode.success)
                                    {
                                        success = true;
                                    }
                                }
                            }

                            parentForm.InvokeOnUiThreadIfRequired(() =>
                            {
                                // A parsed reply with a non-success code shows String48, while a
                                // bad status or an unparsable body shows String33; ajaxStop is
                                // triggered only on failure.
                                if (!success)
                                {
                                    if (jData != null)
                                    {
                                        parentForm.ExecuteJavascript("Public.SM500('" + Res.Public.String48 + "');");
                                    }
                                    else
                                    {
                                        parentForm.ExecuteJavascript("Public.SM500('" + Res.Public.String33 + "');");
                                    }

                                    parentForm.ExecuteJavascript("Public.trigger('ajaxStop');");
                                }

                                // On success the "url" token is passed, otherwise null, so the
                                // page receives for example callback(null, false).
                                var url = success ? jData.GetValue("url") : null;

                                parentForm.ExecuteJavascript(callback + "(" + JsonConvert.SerializeObject(url) + ", " + JsonConvert.SerializeObject(success) + ");");
                            });
                        }
                        catch (Exception e)
                        {
                            LogHelper.Log("上传文件出错：" + e.ToString());
                            // The failure steps are repeated here, so the page still clears its
                            // ajax state and gets callback(null, false) after an exception.
                            parentForm.InvokeOnUiThreadIfRequired(() =>
                            {
                                parentForm.ExecuteJavascript("Public.SM500('" + Res.Public.String33 + "');");
                                parentForm.ExecuteJavascript("Public.trigger('ajaxStop');");
                                parentForm.ExecuteJavascript(callback + "(null, false);");
                            });
                        }

                    }).BeginInvoke(null, null);
                }

            }).BeginInvoke(null, null);
        }
    }
}
