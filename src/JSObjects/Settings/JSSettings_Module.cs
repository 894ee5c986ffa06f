/*
 * Handles a settings request from the page: it parses the JSON argument, checks an optional target
 * page, posts the data to the server with authentication, and reports the result to the page by
 * running script on the UI thread and by calling back with the numeric code.
 */
using System;
using System.Collections.Generic;
using System.Net;
using CefSharp;
using CefSharp.WinForms.Internals;
using LandaTix.Code.Common;
using LandaTix.Code.Enums;
using LandaTix.Forms;
using LandaTix.Res;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;


namespace LandaTix.Code.JSObjects.Settings
{
    public partial class JSSettings
    {

        public void SaveYWMobileInfo(string param, IJavascriptCallback callback)
        {
            try
            {
                JObject infojson;
                string target;
                string url;
                HttpResult result;
                JObject jData;
                EnumErrorCode code;
                infojson = JObject.Parse(param);
                target = (string)infojson[""];
                // A non-empty target that fails the page test stops before any server call, and
                // the callback is never invoked on this path.
                if (!string.IsNullOrEmpty(target) && !RequestCommon.TestPageURL(target, null))
                {
                    this.parentForm.InvokeOnUiThreadIfRequired(() =>
                    {
                        this.parentForm.ExecuteJavascript("" + Setting.String53 + "");
                    });
                    return;
                }
                url = Config.ServerURL + "";
                result = HttpModule.HttpPost_WithAuth(url, infojson);
                // Starting at error means a non-OK status leaves the failure branch chosen.
                code = EnumErrorCode.error;
                jData = null;
                if (result.StatusCode == HttpStatusCode.OK)
                {
                    jData = JObject.Parse(result.Html);
                    if (jData != null)
                    {
                        code = (EnumErrorCode)CheckData.Check_Int(jData[""]);
                    }
                }
                this.parentForm.InvokeOnUiThreadIfRequired(() =>
                {
                    if (code == EnumErrorCode.success)
                    {
                        this.parentForm.ExecuteJavascript("" + JsonConvert.SerializeObject(jData[""], Formatting.None) + "");
                    }
                    else
                    {
                        this.parentForm.ExecuteJavascript("" + Setting.String52 + "");
                    }
                    // Runs on both branches, after the script, passing the enum's integer value.
                    callback.ExecuteAsync((int)code);
                });
            }
            catch (Exception ex)
            {
                // A failure before the UI-thread hand-off, such as invalid JSON in param, is only
                // logged, so the callback is not invoked.
                LogHelper.Log("" + ex);
            }
        }
    }
}
