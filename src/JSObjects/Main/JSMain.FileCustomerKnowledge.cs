/*
 * Exposes three methods to browser JavaScript through CefSharp callbacks: uploading a chosen
 * image, looking up a customer by visitor id, and posting a JSON request for a visitor. Each
 * method does its network work on a thread-pool task and then runs the callback on parentForm's UI
 * thread. If an exception is thrown, it is logged and swallowed, and the callback is never
 * invoked. Results reach the script as serialized JSON, an integer EnumErrorCode, or both.
 */
using CefSharp;
using LandaTix.Code.Common;
using LandaTix.Code.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.IO;
using System.Net;
using System.Net.NetworkInformation;
using System.Threading.Tasks;
using System.Windows.Forms;
using LandaTix.Code.Enums;
using CefSharp.WinForms.Internals;
using System.Diagnostics.Contracts;

namespace LandaTix.Code.JSObjects.Main
{
    public partial class JSMain : JSBase
    {
        //发送图片
        public void selectFileToSend(string thumb, bool istmp, IJavascriptCallback callback)
        {
            // The dialog is shown through parentForm.Invoke so it runs on the form's UI thread. If
            // the user cancels, the method returns and the callback is never called.
            var openFileDialog = new OpenFileDialog();
            openFileDialog.Filter = Res.Setting.String17;
            if ((DialogResult)parentForm.Invoke(new Func<DialogResult>(openFileDialog.ShowDialog)) != DialogResult.OK)
                return;


            var filename = openFileDialog.FileName;
            // Starts as error and changes only when the server returns 200 with a body that parses
            // to a JObject. The upload lambda captures and updates it.
            EnumErrorCode code = EnumErrorCode.error;
            var fi = new FileInfo(filename);
            // Files over 150000 bytes are swapped for the path returned by
            // ImageHelper.CompressForSend. For example, a 400000-byte file is uploaded from that
            // returned path instead of the original.
            if (fi.Length > 150000)
            {
                //压缩到150K以下
                filename = ImageHelper.CompressForSend(filename);
            }

            Task.Run(() => {
                try
                {
                    // The istmp and thumb values are appended as text between the fixed URL
                    // segments.
                    var url = Config.ServerURL + XUtils.___105640 + istmp.ToString() + XUtils.___105714 + thumb.ToString();
                    var formItems = new List<FormItem>();
                    formItems.Add(new FormItem() { Value = filename, IsFile = true });

                    // On a non-200 response, jData stays null and code stays error.
                    var result = HttpModule.HttpFormPost_WithAuth(url, formItems);
                    JObject jData = null;
                    var success = result.StatusCode == HttpStatusCode.OK;
                    if (success)
                    {
                        jData = JsonConvert.DeserializeObject(result.Html) as JObject;
                        if (jData != null)
                            code = (EnumErrorCode)CheckData.Check_Int(jData[XUtils.___11262]);
                    }

                    parentForm.InvokeOnUiThreadIfRequired(() =>
                    {
                        // When jData is null, SerializeObject(null) sends the string "null" along
                        // with the error code.
                        callback.ExecuteAsync(JsonConvert.SerializeObject(jData == null ? null : jData[XUtils.___11286], Formatting.None), (int)code);
                    });
                }
                catch (Exception ex)
                {
                    Code.Common.LogHelper.Log(XUtils.___155648 + ex.ToString());
                }
            });
        }

        public void getCustomerInfo(string visitorid, IJavascriptCallback callback)
        {
            Task.Run(() =>
            {
                var result = new JObject();
                try
                {
                    CustomerItem item = null;
                    // An empty or null visitorid returns early, so the callback is never run.
                    var retvalue = string.IsNullOrEmpty(visitorid);
                    if (retvalue)
                        return;

                    // On a cache miss, the customer is synced from the server and the cache is
                    // read again. The item stays null if the sync returns false.
                    item = (CustomerItem)CRMCacheManager.GetCacheCustomer(visitorid);
                    if (item == null)
                    {
                        CRMCacheManager.CacheCustomer(new CustomerItem(), 1);
                        if (SynchCommonData.SynchCustomer(visitorid))
                        {
                            item = (CustomerItem)CRMCacheManager.GetCacheCustomer(visitorid);
                        }
                    }

                    // A cached item with an empty visitorid is treated the same as not found.
                    if (item != null && string.IsNullOrEmpty(item.visitorid))
                        item = null;

                    result.Add("visitorid", visitorid);
                    // This field is always 0, whether or not a customer was found.
                    result.Add(XUtils.___18702, 0);
                    result.Add(XUtils.___11286, item == null ? null : Newtonsoft.Json.Linq.JToken.FromObject(item));
                    parentForm.InvokeOnUiThreadIfRequired(()=> {
                        // Dates are serialized with Consts.DateTimeConverter.
                        callback.ExecuteAsync(JsonConvert.SerializeObject(result, Formatting.None, Consts.DateTimeConverter));
                    });
                }
                catch (Exception ex)
                {
                    Code.Common.LogHelper.Log(XUtils.___155714 + ex.ToString());
                }
            });
        }

        public void getKnowledge(string json, IJavascriptCallback callback)
        {
            Task.Run(() =>
            {
                try
                {
                    JObject jObject = null;
                    string url = null;
                    // Null or empty input returns without calling the callback.
                    jObject = JsonConvert.DeserializeObject<JObject>(json);
                    if (jObject == null)
                        return;

                    // The request is dropped without a callback unless it carries a non-empty
                    // visitor id.
                    var visitorid = (string)jObject[XUtils.___18680];
                    if (string.IsNullOrEmpty(visitorid))
                        return;

                    url = (string)(Config.ServerURL + XUtils.___155756);
                    // The whole parsed object is posted as the request body.
                    var result = HttpModule.HttpPost_WithAuth(url, jObject);
                    EnumErrorCode code = EnumErrorCode.error;
                    if (result.StatusCode == HttpStatusCode.OK)
                    {
                        var data = JsonConvert.DeserializeObject(result.Html) as JObject;
                        if (data != null)
                            code = (EnumErrorCode)CheckData.Check_Int(data[XUtils.___11262]);
                    }

                    // Only on success is the visitor's customer data synced again.
                    if (code == EnumErrorCode.success)
                    {
                        SynchCommonData.SynchCustomer(visitorid);
                    }

                    parentForm.InvokeOnUiThreadIfRequired(()=> {
                        // The callback receives only the integer code, with no data payload.
                        callback.ExecuteAsync((int)code);
                    });
                }
                catch (Exception ex)
                {
                    Code.Common.LogHelper.Log(XUtils.___155800 + ex.ToString());
                }
            });
        }
    } //end class
}//end namespace
