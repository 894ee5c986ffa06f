/*
 * Posts two settings changes from the page to the server and reports each outcome with a localized
 * app.tip message. Each method posts the page's JSON with auth on the calling thread and reads the
 * integer code field of a JSON-object reply. It then moves to the UI thread to pick and show one
 * tip. The callback argument is never invoked, so the page learns the result only from the tip.
 * Exceptions are only logged and produce no tip.
 */
using CefSharp;
using CefSharp.WinForms.Internals;
using LandaTix.Code.Common;
using LandaTix.Code.Enums;
using LandaTix.Code.Models;
using LandaTix.Forms;
using LandaTix.Res;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.Net;
using System.Windows.Forms;

namespace LandaTix.Code.JSObjects.Settings
{
    public partial class JSSettings
    {

        /// <summary>
        /// 修改验证设置
        /// </summary>
        /// <returns></returns>
        public void ModifyVerifySetting(string param, IJavascriptCallback callback)
        {
            try
            {
                string requestStr = Config.ServerURL + "/systemset/verifymodify";
                // The page's JSON is posted unchanged; text that is not valid JSON throws and ends
                // in the catch below.
                HttpResult res = HttpModule.HttpPost_WithAuth(requestStr, JsonConvert.DeserializeObject(param));

                // Starting at error means a non-200 status or a reply that is not a JSON object
                // ends in the general failure tip.
                EnumErrorCode code = EnumErrorCode.error;
                JObject o = null;

                //成功
                if (res.StatusCode == HttpStatusCode.OK)
                {
                    //转换JSON结果
                    o = JsonConvert.DeserializeObject(res.Html) as JObject;

                    if (o != null)
                    {
                        // Any integer casts to the enum, so codes the enum does not name also fall
                        // through to the general failure tip.
                        code = (EnumErrorCode)CheckData.Check_Int(o["code"]);
                    }
                }

                // code is final before the delegate is queued, so the UI thread reads the settled
                // value.
                this.parentForm.InvokeOnUiThreadIfRequired(() =>
                {
                    if (code == EnumErrorCode.success)
                    {
                        // Each branch returns after its tip, so exactly one tip is shown per
                        // reply.
                        this.parentForm.ExecuteJavascript(string.Concat("app.tip('", Setting.String48, "');"));
                        return;
                    }
                    // A no-data code gets its own tip; every other code, including an unparsed
                    // reply, gets the general failure tip.
                    if (code == EnumErrorCode.batchsend_no_data)
                    {
                        this.parentForm.ExecuteJavascript(string.Concat("app.tip('", Public.String47, "');"));
                        return;
                    }
                    this.parentForm.ExecuteJavascript(string.Concat("app.tip('", Setting.String52, "');"));
                });
            }
            catch (Exception ex)
            {
                // The page gets no tip when the request or parsing throws.
                LogHelper.Log("获取用户个人签名消息记录异常：" + ex.ToString());
            }
        }

        /// <summary>
        /// 提交群邀请信息
        /// </summary>
        /// <param name="param"></param>
        /// <param name="callback"></param>
        public void UploadGroupInvite(string param, IJavascriptCallback callback)
        {
            try
            {
                string requestStr = Config.ServerURL + "/systemset/groupinvitemodify";
                // Invalid page JSON throws here and ends in the catch with no tip.
                HttpResult res = HttpModule.HttpPost_WithAuth(requestStr, JsonConvert.DeserializeObject(param));

                JObject o = null;
                // A non-200 status skips parsing, leaving the code at error.
                bool success = res.StatusCode == HttpStatusCode.OK;
                EnumErrorCode code = EnumErrorCode.error;

                if (success)
                {
                    o = JsonConvert.DeserializeObject(res.Html) as JObject;

                    if (o != null)
                    {
                        code = (EnumErrorCode)CheckData.Check_Int(o["code"]);
                    }
                }

                this.parentForm.InvokeOnUiThreadIfRequired(() =>
                {
                    if (code == EnumErrorCode.success)
                    {
                        this.parentForm.ExecuteJavascript(string.Concat("app.tip('", Public.String48, "');")); ;
                        return;
                    }
                    // Unlike ModifyVerifySetting, there is no separate no-data case: every code
                    // other than success, including error, shows this same tip.
                    this.parentForm.ExecuteJavascript(string.Concat("app.tip('", Public.String47, "');"));
                });
            }
            catch (Exception ex)
            {
                // Only logged; the page sees no tip.
                LogHelper.Log("提交群邀请信息异常" + ex.ToString());
            }
        }
    }
}
