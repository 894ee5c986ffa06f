/*
 * Bridges calls from the embedded web page to the server for three group or user settings: turning
 * group-wide muting on or off, changing the group notice, and changing the user's signature. Each
 * method posts the page's JSON argument to its own endpoint with authentication and reads the
 * integer "Code" from the JSON reply. It then switches to the UI thread of parentForm to call back
 * into the page with a result or a tip. The result code starts as error and becomes success only
 * when the reply is HTTP 200, parses to a JSON object, and carries a success Code.
 */
using System;
using System.Net;
using System.Windows.Forms;
using CefSharp.WinForms.Internals;
using LandaTix.Code;
using LandaTix.Code.Enums;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using LandaTix.Code.Common;

namespace LandaTix.Code.JSObjects.Settings
{
    /// <summary>
    /// js与c#交互 窗口设置
    /// </summary>
    public partial class JSSettings
    {
        #region 全体禁言开关
        /// <summary>
        /// 全体禁言开关
        /// </summary>
        public void SendSettingGroupAllBan(string param)
        {
            try
            {
                string url = Config.ServerURL + "/User/RoomBanned";
                // The page sends a JSON string; deserializing it first lets the post helper
                // receive an object rather than raw text.
                HttpResult html = HttpModule.HttpPost_WithAuth(url, JsonConvert.DeserializeObject(param));
                // Defaulting to error means a non-200 status, or a body that isn't a JSON object,
                // falls through to the failure tips below.
                EnumErrorCode code = EnumErrorCode.error;
                JObject jData = null;

                if (html.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    // The "as" cast yields null when the body parses to a JSON array or a plain
                    // value, and that leaves code at error.
                    jData = (JsonConvert.DeserializeObject(html.Html) as JObject);
                }

                if (jData != null)
                {
                    code = (EnumErrorCode)CheckData.Check_Int(jData["Code"]);
                }

                // ExecuteJavascript is called from inside this delegate, so every page callback
                // goes through the form's UI thread.
                parentForm.InvokeOnUiThreadIfRequired(() =>
                {
                    if (code == EnumErrorCode.success)
                    {
                        parentForm.ExecuteJavascript("SetAllowGroupSpeak('" + Res.Setting.String51 + "')");
                        return;
                    }

                    // A failed reply whose ErrorInfo is "NoPermission" gets its own tip; any other
                    // failure, including no parsed reply, gets the generic one.
                    if (jData != null && CheckData.Check_String(jData["ErrorInfo"]) == "NoPermission")
                    {
                        parentForm.ExecuteJavascript("ShowTips('" + Res.Setting.String46 + "')");
                    }
                    else
                    {
                        parentForm.ExecuteJavascript("ShowTips('" + Res.Setting.String52 + "')");
                    }
                });
            }
            catch (Exception ex)
            {
                // Failures in the request, the parsing or the enum cast are logged here and not
                // rethrown, so the page gets no callback in that case.
                LogHelper.Log("SendSettingChangeGroupName_Exception:" + ex.ToString());
            }
        }
        #endregion

        #region 修改群公告
        /// <summary>
        /// 修改群公告
        /// </summary>
        public void SendSettingGroupNotice(string param)
        {
            try
            {
                string url = Config.ServerURL + "/User/ModifyMessage";
                HttpResult html = HttpModule.HttpPost_WithAuth(url, JsonConvert.DeserializeObject(param));
                EnumErrorCode code = EnumErrorCode.error;
                JObject jData = null;

                if (html.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    jData = (JsonConvert.DeserializeObject(html.Html) as JObject);
                }

                if (jData != null)
                {
                    code = (EnumErrorCode)CheckData.Check_Int(jData["Code"]);
                }

                parentForm.InvokeOnUiThreadIfRequired(() =>
                {
                    if (code == EnumErrorCode.success)
                    {
                        // ServerId is serialized as a JSON literal so it can be dropped straight
                        // into the call as a JavaScript argument; a missing key serializes to
                        // null.
                        parentForm.ExecuteJavascript("ModifyServerNoticeByKick(" + JsonConvert.SerializeObject(jData["ServerId"], Formatting.None) + ")");
                        return;
                    }

                    parentForm.ExecuteJavascript("ShowTips('" + Res.Setting.String1 + "')");
                });
            }
            catch (Exception ex)
            {
                LogHelper.Log("SendSettingChangeGroupName_Exception:" + ex.ToString());
            }
        }
        #endregion

        #region 修改个性签名
        /// <summary>
        /// 修改个性签名
        /// </summary>
        public void SendSettingModifyUserSignature(string param)
        {
            try
            {
                string url = Config.ServerURL + "/user/ModifySignature";
                HttpResult html = HttpModule.HttpPost_WithAuth(url, JsonConvert.DeserializeObject(param));
                EnumErrorCode code = EnumErrorCode.error;
                JObject jData = null;

                if (html.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    jData = (JsonConvert.DeserializeObject(html.Html) as JObject);
                }

                if (jData != null)
                {
                    code = (EnumErrorCode)CheckData.Check_Int(jData["Code"]);
                }

                parentForm.InvokeOnUiThreadIfRequired(() =>
                {
                    if (code == EnumErrorCode.success)
                    {
                        // The original request JSON is handed back to the page builder, together
                        // with the form string for the success case.
                        parentForm.ExecuteJavascript(JSCallFunStrByM.ModifyServerSignatureByKick(param, parentForm.String84));
                        return;
                    }

                    // This is the same builder as on success, so the page is always told the
                    // outcome; only the form string passed differs.
                    parentForm.ExecuteJavascript(JSCallFunStrByM.ModifyServerSignatureByKick(param, parentForm.String87));
                });
            }
            catch (Exception ex)
            {
                LogHelper.Log("SendSettingChangeGroupName_Exception:" + ex.ToString());
            }
        }
        #endregion
    }
}
