/*
 * Bridges page-script calls to the favorites server endpoints and to local content viewers. Each
 * network method does its authenticated POST on a background task and reads an integer code from
 * the JSON reply. It then goes back through parentForm onto the UI thread before it invokes the
 * script callback. The code stays at error unless an HTTP 200 reply parses into a JSON object, so
 * a failed request still reports a result to the page. openFile makes no network call and runs
 * wholly on the UI thread.
 */
namespace LandaTix.Code.JSObjects.Main
{
    using CefSharp;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using System;
using LandaTix.Code.Enums;
using LandaTix.Code.Helper;
using LandaTix.Code.Common;
using LandaTix.Code.Models;
using LandaTix.Forms;
using System.Collections.Generic;
using NPOI.HSSF.Util;
using NPOI.HSSF.UserModel;
using CefSharp.WinForms.Internals;
    using NPOI.SS.UserModel;
    using System.Threading.Tasks;

public partial class JSMain
{

        public void updateMsg(string ids, CefSharp.IJavascriptCallback callback)
        {
                // Runs off the calling thread so the blocking HTTP call doesn't hold up the
                // browser bridge.
                Task.Run(()=> 
                {
                    try
                    {
                        EnumErrorCode code = EnumErrorCode.error;
                        string url = Config.ServerURL + "/favorite/update_status";
                        // Empty segments are dropped, so "3,,7," is sent as the two ids "3" and
                        // "7".
                        HttpResult httpResult = HttpModule.HttpPost_WithAuth(url, ids.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries));

                        if (httpResult.StatusCode == System.Net.HttpStatusCode.OK)
                        {
                            JObject jo = JsonConvert.DeserializeObject(httpResult.Html) as JObject;
                            if (jo != null)
                            {
                                code = (EnumErrorCode)CheckData.Check_Int(jo[Language.StrCode]);
                            }
                        }
                        // The callback gets the original ids string unchanged, with the code cast
                        // to int.
                        parentForm.InvokeOnUiThreadIfRequired(()=> 
                        {
                            callback.ExecuteAsync(ids, (int)code);
                        });
                    }
                    catch (Exception e)
                    {
                        // On any exception only a log line is written, and the script callback is
                        // never invoked.
                        LogHelper.Log("update_favorite_status-error" + e.ToString());
                    }
                });
        }

        public void getUpdateFavorites(int index, int count, CefSharp.IJavascriptCallback callback)
        {
            Task.Run(() =>
            {
                try
                {
                    EnumErrorCode code = EnumErrorCode.error;
                    string url = Config.ServerURL + "/favorite/get_myfavorite";
                    // Asks the server only for favorites whose status is 1.
                    HttpResult httpResult = HttpModule.HttpPost_WithAuth(url, new { status = 1 });
                    JObject jo = null;
                    if (httpResult.StatusCode == System.Net.HttpStatusCode.OK)
                    {
                        jo = JsonConvert.DeserializeObject(httpResult.Html) as JObject;
                        if (jo != null)
                        {
                            code = (EnumErrorCode)CheckData.Check_Int(jo[Language.StrCode]);
                        }
                    }

                    List<FavoriteItem> items = null;
                    // jo is non-null here, because code moves off error only after jo has been
                    // parsed into an object.
                    if (code == EnumErrorCode.success && jo[Language.StrData] != null)
                    {
                        items = ((JToken)jo[Language.StrData]["items"]).ToObject<List<FavoriteItem>>();
                    }

                    JObject data = new JObject();
                    data.Add("code", (int)code);
                    // items stays null unless the reply succeeded with a data section, so on
                    // failure the page receives {"code":n,"items":null}.
                    data.Add("items", items == null ? null : JToken.FromObject(items));

                    parentForm.InvokeOnUiThreadIfRequired(()=> 
                    {
                        // Dates are serialized through the shared converter, so the page always
                        // gets the same date format.
                        callback.ExecuteAsync(JsonConvert.SerializeObject(data, Formatting.None, Consts.DateTimeConverter));
                    });
                }
                catch (Exception e)
                {
                    LogHelper.Log("get_update_favorite"+e.ToString());
                }
            });
        }

        /// <summary>
        /// link ： 4
        /// img ： 2
        /// </summary>
        /// <param name="item"></param>
        public void openFile(FastreplyItem item)
        {
            // Marshalled to the UI thread because both handled branches open a window.
            parentForm.InvokeOnUiThreadIfRequired(() =>
            {
                if(item.contenttype == 4)
                {
                    // The link payload is stored as a JSON string in content, and only its linkurl
                    // is used.
                    LandaTix.Code.Models.ImgTxtLinkContentModel contentObj = Newtonsoft.Json.JsonConvert.DeserializeObject<LandaTix.Code.Models.ImgTxtLinkContentModel>((string)item.content);
                    openURL(contentObj.linkurl);
                    return;
                }

                if(item.contenttype != 2)
                {
                    return;
                }

                // An image payload becomes a single viewer entry of kind 0, shown at index 0 with
                // both its thumbnail and full URL.
                LandaTix.Code.Models.ImageContentModel obj= Newtonsoft.Json.JsonConvert.DeserializeObject<LandaTix.Code.Models.ImageContentModel>((string)item.content);

                LandaTix.Code.Models.ViewerItem part1 = new LandaTix.Code.Models.ViewerItem()
                {
                    kind = 0,
                    thumburl = obj.thumburl,
                    url = obj.url
                };

                ViewerData obj1 = new LandaTix.Code.Models.ViewerData()
                {
                    index = 0,
                    items = new List<LandaTix.Code.Models.ViewerItem>
                    {
                        part1
                    }
                };
                LandaTix.Forms.FViewer.Instance.ShowViewer(obj1);
            });
        }

        public void updateFavorites(int id, int status, CefSharp.IJavascriptCallback callback)
        {
            string ids = id.ToString();
            try
            {
                Task.Run(() =>
                {
                    string url = Config.ServerURL + "/favorite/update_status";
                    // The single id is posted as a one-element array, the same request shape that
                    // updateMsg sends.
                    HttpResult httpResult = HttpModule.HttpPost_WithAuth(url, new int[] { id });
                    EnumErrorCode code = EnumErrorCode.error;

                    if (httpResult.StatusCode == System.Net.HttpStatusCode.OK)
                    {
                        JObject jo = JsonConvert.DeserializeObject(httpResult.Html) as JObject;
                        if (jo != null)
                        {
                            code = (EnumErrorCode)CheckData.Check_Int(jo[Language.StrCode]);
                            // After a parsed non-success code, ids becomes empty. If the request
                            // fails or the reply isn't an object, ids keeps the id while code
                            // stays error.
                            ids = code == EnumErrorCode.success? ids:"";
                        }
                    }
                    this.parentForm.InvokeOnUiThreadIfRequired(()=> 
                    {
                        // ids is captured by the lambda, so the value set above is what the script
                        // receives.
                        callback.ExecuteAsync(ids,(int)code);
                    });

                });
            }
            catch(Exception e)
            {
                LogHelper.Log("update_favorite_status-error" + e.ToString());
            }
        }
    }
}
