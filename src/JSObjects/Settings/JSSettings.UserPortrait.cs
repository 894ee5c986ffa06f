/*
 * Exposes two settings calls to the embedded browser page. Each one posts the page's JSON to a
 * server endpoint with authorization on a background task. It then checks that the reply is an
 * HTTP 200 JSON object whose code field maps to EnumErrorCode.success. Finally, on the UI thread,
 * it runs either the page's named callback with the reply's data field or a fixed failure script.
 * Both methods share this flow and differ only in endpoint, failure text and log prefix.
 */
using CefSharp;
using CefSharp.WinForms;
using CefSharp.WinForms.Internals;
using LandaTix.Code.Common;
using LandaTix.Code.Enums;
using LandaTix.Forms;
using LandaTix.Res;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Threading.Tasks;

namespace LandaTix.Code.JSObjects.Settings
{
    public partial class JSSettings
    {
        #region 头像
        /// <summary>
        /// 用户头像设置信息
        /// </summary>
        /// <param name="json">json={'user_id':user_id,'
        ///         user_snap_id':user_snap_id,
        ///         'file_path':fileFullName,
        ///         'isGif':is_gif}</param>
        public void SettingUserPortrait(string json, string callback)
        {
            // Work runs off the calling thread, so the method returns before the server answers,
            // and the page learns the outcome only through the script run later.
            Task.Factory.StartNew(() =>
            {
                try
                {
                    string URL = Config.ServerURL + Lang.String1000;
                    // The incoming string is parsed and forwarded as-is; malformed JSON throws
                    // here and lands in the catch, so no script at all is run for the page.
                    HttpResult result = HttpModule.HttpPost_WithAuth(URL, JsonConvert.DeserializeObject(json));
                    bool success = false;
                    JObject jData = null;
                    bool isSucc = result.StatusCode == System.Net.HttpStatusCode.OK;
                    if (isSucc)
                    {
                        // A body that parses to an array or a primitive yields null through the
                        // as-cast and falls to the failure path, the same as a non-200 status.
                        jData = JsonConvert.DeserializeObject(result.Html) as JObject;
                    }
                    bool isSuccData = jData != null;
                    bool isApiSuccess = false;
                    if (isSuccData)
                    {
                        //数据参数接收成功{code = 0为成功，msg为返回消息}
                        EnumErrorCode code = (EnumErrorCode)CheckData.Check_Int(jData[Lang.String2100]);
                        isApiSuccess = code == EnumErrorCode.success;
                        if (isApiSuccess)
                        {
                            success = true;
                        }
                    }
                    // The script must be run through the form's UI-thread marshal because this
                    // lambda executes on a pool thread.
                    parentForm.InvokeOnUiThreadIfRequired(() =>
                    {
                        // On success the script is the callback name joined with Lang.String1001,
                        // the compact serialization of the reply's Lang.String1002 field, and
                        // Lang.String1003; on failure the callback is ignored and a fixed script
                        // around Setting.String52 runs instead.
                        if (success)
                            this.parentForm.ExecuteJavascript(
                                callback + Lang.String1001 + JsonConvert.SerializeObject(jData[Lang.String1002], Formatting.None) + Lang.String1003);
                        else
                            this.parentForm.ExecuteJavascript(
                                Lang.String1004 + Setting.String52 + Lang.String1006);
                    });
                }
                catch (Exception e)
                {
                    // Exceptions are only logged, so the page receives neither its callback nor
                    // the failure script.
                    LogHelper.Log(Lang.String1005 + e.ToString());
                }
            });
        }
        #endregion

        #region 源相册
        /// <summary>
        /// 设置个性相册原图保存
        /// </summary>
        /// <param name="json">{user_id,user_snap_id,org_path,org_width,org_height,callback}</param>
        public void SetOrgPictureSnap(string json, string callback)
        {
            Task.Factory.StartNew(() =>
            {
                try
                {
                    string URL = Config.ServerURL + Lang.String147;

                    // Same request pattern as SettingUserPortrait, sent to the Lang.String147
                    // endpoint.
                    HttpResult result = HttpModule
                        .HttpPost_WithAuth(URL, JsonConvert.DeserializeObject(json));

                    bool empower = false;

                    JObject jData = null;

                    bool isSucc = result.StatusCode == System.Net.HttpStatusCode.OK;

                    if (isSucc)
                    {
                        jData = JsonConvert.DeserializeObject(result.Html) as JObject;
                    }

                    bool isSuccData = jData != null;

                    bool isApiSuccess = false;

                    if (isSuccData)
                    {
                        //数据参数接收成功{code = 0为成功，msg为返回消息}
                        EnumErrorCode code = (EnumErrorCode)CheckData.Check_Int(jData[Lang.String2100]);

                        isApiSuccess = code == EnumErrorCode.success;
                        if (isApiSuccess)
                        {
                            empower = true;
                        }
                    }
                    parentForm.InvokeOnUiThreadIfRequired(() =>
                    {
                        // The failure branch differs from the portrait call only by using
                        // Setting.String1 in the script.
                        if (empower)
                            parentForm.ExecuteJavascript(
                                callback + Lang.String1001 + JsonConvert.SerializeObject(jData[Lang.String1002], Formatting.None) + Lang.String1003);
                        else
                            parentForm.ExecuteJavascript(
                                Lang.String1004 + Setting.String1 + Lang.String1006);
                    });
                }

                catch (Exception ex)
                {
                    // Uses the prefix Lang.String1007 instead of the portrait call's
                    // Lang.String1005; as there, the page gets no reply after an exception.
                    LogHelper.Log(Lang.String1007 + ex.ToString());
                }
            });
        }
        #endregion
    }
}
