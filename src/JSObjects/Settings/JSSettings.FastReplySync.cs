/*
 * Sends an edited quick-reply item from the page to the server and, on success, updates the local
 * cache. The JSON payload is parsed and posted with authentication on a background task. If the
 * response is OK and its code field equals success, two fields from the payload are written to the
 * cached item and completion is signalled. The outcome then goes back to the page on the UI
 * thread: the callback gets the original JSON, or else a script runs.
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
using System.Threading.Tasks;
using System.Windows.Forms;
using LandaTix.Res;

namespace LandaTix.Code.JSObjects.Settings
{
    public partial class JSSettings
    {
        #region 快捷回复-修改同步数据
        /// <summary>
        /// Returns at once because the work runs on a thread-pool task; the caller learns the
        /// result only through the callback or the script.
        /// </summary>
        public void SynchUpdateFastReplyData(string json, IJavascriptCallback callback)
        {
            Task.Run(() =>
            {
                try
                {
                    JObject jData = JsonConvert.DeserializeObject<JObject>(json);
                    string serverURL = Config.ServerURL + LandaTix.Res.Chat.String95;
                    HttpResult result = HttpModule.HttpPost_WithAuth(serverURL, jData);
                    // Stays false unless the status is OK, the body parses to a JSON object, and
                    // its code equals success; every other case takes the script branch.
                    bool success = false;
                    int id = CheckData.Check_Int(jData[LandaTix.Res.Chat.String89]);
                    string clientId = (string)CheckData.Check_String(jData[LandaTix.Res.Chat.String94]);
                    string fieldValue = (string)CheckData.Check_String(jData[LandaTix.Res.Chat.Boolean195]);
                    // Built before the outcome is known, but used only on success; the keys match
                    // the payload's own field names.
                    Dictionary<string, object> updateProperties = new Dictionary<string, object>();
                    updateProperties[LandaTix.Res.Chat.String94] = clientId;
                    updateProperties[LandaTix.Res.Chat.Boolean195] = fieldValue;
                    if (result.StatusCode == HttpStatusCode.OK)
                    {
                        JObject retModel = JsonConvert.DeserializeObject(result.Html) as JObject;
                        if (retModel != null)
                        {
                            EnumErrorCode code = (EnumErrorCode)(CheckData.Check_Int(retModel[LandaTix.Res.Chat.CharSequence275]));
                            if (code == EnumErrorCode.success)
                            {
                                success = true;
                                FastReplyCacheManager.UpdateFastReplyItem(id, updateProperties, false);
                                AppGlobal.FastReplyCompleted(true);
                            }
                        }
                    }
                    // The callback and the script both run through the form's UI thread.
                    this.parentForm.InvokeOnUiThreadIfRequired(() =>
                    {
                        if (success)
                        {
                            callback.ExecuteAsync(new object[] { json });
                        }
                        else
                        {
                            parentForm.ExecuteJavascript(LandaTix.Res.Chat.String97 + LandaTix.Res.Setting.String52 + LandaTix.Res.Chat.String98);
                        }
                    });
                }
                catch (Exception ex)
                {
                    // A parse or request failure is only logged; neither the callback nor the
                    // script runs, so the page gets no reply.
                    LogHelper.Log(LandaTix.Res.Chat.String96 + ex.ToString());
                }
            });
        }
        #endregion
    }
}
