/*
 * Exposes two server calls about client versions on the browser-facing JSMain object, each run on
 * a thread-pool task so the caller returns at once. Both look up the cached session by visitor id
 * and post to an address built from Config.ServerURL plus a resource string. Each then reads an
 * integer "error" field from the JSON reply. CheckVersion writes 0 into one session field when the
 * check does not succeed. Upgrade stores the new version and download URL in the session on
 * success and runs a script in the parent form otherwise, and both catch and log every exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using LandaTix.Forms;
using LandaTix.Code;
using LandaTix.Code.Common;
using LandaTix.Code.Models;
using LandaTix.Code.Enums;
using LandaTix.Code.JSObjects;
using CefSharp.WinForms;
using CefSharp.WinForms.Internals;
using CefSharp;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LandaTix.Code.JSObjects.Main
{
    public partial class JSMain : JSBase
    {
        /// <summary>
        /// 检查客户端版本更新
        /// </summary>
        /// <param name="visitorid"></param>
        public void CheckVersion(string visitorid)
        {
            // The work runs off the calling thread, so its outcome is visible only through the
            // session cache, never through a return value.
            Task.Run(() =>
            {
                try
                {
                    // A null or empty id, or an id with no cached session, ends the task silently
                    // with nothing posted.
                    if (string.IsNullOrEmpty(visitorid))
                        return;
                    SessionItem session = SessionCacheManager.GetSessionItem(visitorid);
                    if (session == null)
                        return;
                    string url = string.Concat(Config.ServerURL, ResourceHelper.GetStringById(167100));
                    HttpResult result = HttpModule.HttpPost_WithAuth(url, new
                    {
                        accessway = session.accessway,
                        visitorid = visitorid
                    });
                    JObject jsonObject = null;
                    // This starts as error, so a non-OK status or a reply that is not a JSON
                    // object falls through to the failure branch below.
                    EnumErrorCode _code = EnumErrorCode.error;
                    if (result.StatusCode == System.Net.HttpStatusCode.OK)
                    {
                        jsonObject = JsonConvert.DeserializeObject(result.Html) as JObject;
                        if (jsonObject != null)
                        {
                            _code = (EnumErrorCode)CheckData.Check_Int(((JObject)jsonObject)["error"]);
                        }
                    }
                    // Only a non-success outcome changes the session; on success the cached entry
                    // is left as it was.
                    if (_code != EnumErrorCode.success)
                    {
                        SessionCacheManager.UpdateSessionItem(session.visitorid, new Dictionary<string, object>{
                            {
                                ResourceHelper.GetStringById(11176),
                                0
                            }
                        });
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.Log(ResourceHelper.GetStringById(167148) + ex.ToString());
                }
            });
        }

        /// <summary>
        /// 升级客户端
        /// </summary>
        /// <param name="json"></param>
        public void Upgrade(string json)
        {
            Task.Run(() =>
            {
                try
                {
                    JObject jsonObject = JsonConvert.DeserializeObject<JObject>(json);
                    if (jsonObject == null)
                        return;

                    // The resource keys used here to read the version and download URL are reused
                    // below as the session field names, so the posted values and the cached values
                    // line up.
                    string visitorid = (string)CheckData.Check_String(jsonObject[ResourceHelper.GetStringById(18680)]);
                    int newVersion = CheckData.Check_Int(jsonObject[ResourceHelper.GetStringById(51308)]);
                    string updateSummery = (string)CheckData.Check_String(jsonObject[ResourceHelper.GetStringById(167186)]);
                    // A version of 0 counts as absent and stops the task before any request is
                    // made; the download URL is read only after this check passes.
                    if (string.IsNullOrEmpty(visitorid) || newVersion == 0)
                        return;
                    string downloadURL = (string)CheckData.Check_String(jsonObject[ResourceHelper.GetStringById(51332)]);

                    SessionItem session = SessionCacheManager.GetSessionItem(visitorid);
                    if (session == null)
                        return;
                    string url = string.Concat(Config.ServerURL, ResourceHelper.GetStringById(167214));
                    HttpResult result = HttpModule.HttpPost_WithAuth(url, new
                    {
                        accessway = session.accessway,
                        visitorid = visitorid,
                        newversion = newVersion,
                        summary = updateSummery,
                        downloadpath = downloadURL
                    });

                    JObject resultObject = null;
                    EnumErrorCode code = EnumErrorCode.error;
                    if (result.StatusCode == System.Net.HttpStatusCode.OK)
                    {
                        resultObject = JsonConvert.DeserializeObject(result.Html) as JObject;
                        if (resultObject != null)
                        {
                            code = (EnumErrorCode)CheckData.Check_Int(((JObject)resultObject)["error"]);
                            if (code == EnumErrorCode.success)
                            {
                                // Both fields are written in one update and only after the server
                                // reports success, so this method never caches a version the
                                // server rejected.
                                SessionCacheManager.UpdateSessionItem(visitorid, new Dictionary<string, object>{
                                    {
                                        ResourceHelper.GetStringById(51308),
                                        newVersion
                                    },
                                    {
                                        ResourceHelper.GetStringById(51332),
                                        downloadURL
                                    }
                                });
                            }
                        }
                    }

                    // The result goes back to the form after marshalling to its UI thread; nothing
                    // is executed there when the upgrade succeeded.
                    parentForm.InvokeOnUiThreadIfRequired(new Action(delegate ()
                    {
                        if (code != EnumErrorCode.success)
                        {
                            parentForm.ExecuteJavascript(string.Concat(ResourceHelper.GetStringById(55566), Res.Public.String33, ResourceHelper.GetStringById(19316)));
                        }
                    }));
                }
                catch (Exception exi)
                {
                    LogHelper.Log(ResourceHelper.GetStringById(167268) + exi.ToString());
                }
            });
        }
    }
}
