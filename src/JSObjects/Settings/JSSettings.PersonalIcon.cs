/*
 * Lets the page pick a local image file and uploads it as the user's personal icon. A file dialog
 * is shown on the form's thread, and the chosen path is posted to the server's submit_person_icon
 * endpoint. The JSON reply is then reported back to the page, either by calling the given callback
 * or by showing an alert.
 */
using System;
using System.Collections.Generic;
using CefSharp;
using System.Windows.Forms;
using CefSharp.WinForms.Internals;
using LandaTix.Code.Common;
using LandaTix.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using LandaTix.Code.Enums;
using LandaTix.Code.JSObjects.Common;
using System.Net;

namespace LandaTix.Code.JSObjects.Settings
{
    public partial class JSSettings
    {
        /// <summary>
        /// Shows the file dialog on the UI thread, then uploads on a thread-pool thread so the
        /// page stays responsive; nothing is returned, and results reach the page only through
        /// callback or an alert.
        /// </summary>
        public void ChangePersonalIcon(int istmp, int thumb, string callback)
        {
            ((Action) delegate
            {
                // Declared outside the nested delegates so that every closure shares one dialog
                // instance, and FileName can still be read after the dialog closes.
                OpenFileDialog ofd = null;
                ((Action) delegate
                {
                    ofd = new OpenFileDialog();
                })();
                ((Action) (() => { ofd.Filter = Res.Setting.String17; }))();
                var result = false;
                ((Action) (() => { result = (DialogResult)parentForm.Invoke(new Func<DialogResult>(ofd.ShowDialog)) == DialogResult.OK; }))();
                if (!result)
                {
                    return;
                }

                ((Action) (() =>
                {
                    try
                    {
                        var filenames = (string) ofd.FileName;
                        var items = new List<FormItem>();
                        var item = new FormItem();
                        item.Value = filenames;
                        item.IsFile = true;
                        items.Add(item);
                        // The integers go into the query as they are, so istmp=1 and thumb=0 give
                        // "/chat/submit_person_icon?istmp=1&thumb=0"; the single item is sent as a
                        // file field.
                        var http_result = HttpModule.HttpFormPost_WithAuth(
                            Config.ServerURL + "/chat/submit_person_icon" + "?istmp=" + istmp + "&thumb=" + thumb, items);
                        var success = false;
                        JObject jData = null;
                        // Success needs three things: HTTP 200, a body that parses to a JSON
                        // object, and a "check" value equal to success. Anything else ends in the
                        // alert.
                        if (http_result.StatusCode == System.Net.HttpStatusCode.OK)
                        {
                            jData = JsonConvert.DeserializeObject(http_result.Html) as JObject;

                            if (jData != null)
                            {
                                var check = (EnumErrorCode) CheckData.Check_Int(jData["check"]);
                                if (check == EnumErrorCode.success)
                                {
                                    success = true;
                                }
                            }
                        }

                        parentForm.InvokeOnUiThreadIfRequired(() =>
                        {
                            if (success)
                            {
                                // The callback name is inserted as given, producing for example
                                // cb({"check":0,"data":{...}}), with the server's data
                                // re-serialized compactly; jData is non-null whenever success is
                                // true.
                                parentForm.ExecuteJavascript(callback + "({\"check\":0,\"data\":" +
                                                             JsonConvert.SerializeObject(jData["data"], Formatting.None) +
                                                             "})");
                            }
                            else
                            {
                                parentForm.ExecuteJavascript("alert('" +
                                                             ((Func<object>) (() => { return Res.Setting.String52; }))() +
                                                             "')");
                            }
                        });
                    }
                    catch (Exception ex)
                    {
                        // Network and parsing exceptions are only logged, so the page receives no
                        // response at all.
                        LogHelper.Log("上传头像解析返回数据出错：" + ex.ToString());
                    }
                })).BeginInvoke(null, null);
            })();
        }
    }
}
