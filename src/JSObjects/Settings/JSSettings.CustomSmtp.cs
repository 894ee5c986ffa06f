/*
 * Both methods pass a JSON string from the browser page to a server endpoint in the background,
 * then report back to the page by running script on the UI thread. Each parses the incoming JSON,
 * posts it with authentication, and counts the call as successful only when three things hold: the
 * HTTP status is OK, the response body parses as a JSON object, and one field of it maps to
 * EnumErrorCode.success. On success the callback name given by the page is joined with a
 * serialized field of the response; otherwise a fixed error script runs. Exceptions raised in this
 * flow are logged, and no script is run.
 */
using CefSharp;
using CefSharp.WinForms.Internals;
using LandaTix.Code.Common;
using LandaTix.Code.Enums;
using LandaTix.Code.Models;
using LandaTix.Res;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;

namespace LandaTix.Code.JSObjects.Settings
{
    /// <summary>
    /// Javascript object bound with the javascript in browser
    /// </summary>
    public partial class JSSettings
    {
        /// <summary>
        /// Save System settings
        /// </summary>
        /// <param name="json"></param>
        /// <param name="callback"></param>
        public void SaveSystemSettings(string json, string callback)
        {
            // Task.Run keeps the HTTP call off the calling thread, so the method returns at once
            // and the page learns the outcome only through the script run later.
            Task.Run(() =>
            {
                try
                {
                    string apiURL = Config.ServerURL + Language.Lang_119294;
                    // The incoming string is parsed before posting, so malformed JSON throws here,
                    // lands in the catch, and the page receives no callback at all.
                    HttpResult res = HttpModule.HttpPost_WithAuth(apiURL, JsonConvert.DeserializeObject(json));
                    bool success = false;
                    JObject jData = null;
                    bool isSuccess = res.StatusCode == HttpStatusCode.OK;
                    if (isSuccess)
                    {
                        // The "as" cast yields null when the body is a JSON array or a plain
                        // value, which sends the flow to the error branch instead of throwing.
                        jData = JsonConvert.DeserializeObject(res.Html) as JObject;
                        bool ret = jData != null;
                        if (ret)
                        {
                            // The field is read as an integer through Check_Int and cast to the
                            // enum; any value other than success leaves the flag false.
                            var code = (EnumErrorCode)CheckData.Check_Int(jData[Language.Lang_11262]);
                            if (code == EnumErrorCode.success)
                            {
                                success = true;
                            }
                        }
                    }
                    // Script must run on the UI thread, so the result is marshalled there after
                    // the background work.
                    this.parentForm.InvokeOnUiThreadIfRequired(new Action(() =>
                    {
                        //Run script.
                        if (success)
                        {
                            // The response field is serialized without indentation, so the
                            // callback argument stays on one line of script.
                            this.parentForm.ExecuteJavascript(callback + Language.Lang_9778 + JsonConvert.SerializeObject(jData[Language.Lang_11286], Newtonsoft.Json.Formatting.None) + Language.Lang_9840);
                        }
                        else
                        {
                            //show error
                            this.parentForm.ExecuteJavascript(Language.Lang_102950 + Setting.String52 + Language.Lang_19316);
                        }
                    }));
                }
                catch (Exception ex)
                {
                    LogHelper.Log(Language.Lang_119364 + ex);
                }
            });
        }

        /// <summary>
        /// Save custom Smtp
        /// </summary>
        /// <param name="json"></param>
        public void SaveCustomSmtp(string json, string callback)
        {
            // Follows the same steps as SaveSystemSettings, with a different endpoint resource and
            // log prefix.
            Task.Run(() =>
            {
                try
                {
                    string apiURL = Config.ServerURL + Language.Lang_119414;
                    HttpResult res = HttpModule.HttpPost_WithAuth(apiURL, JsonConvert.DeserializeObject(json));
                    bool success = false;
                    JObject jData = null;
                    bool isSuccess = res.StatusCode == HttpStatusCode.OK;
                    if (isSuccess)
                    {
                        jData = JsonConvert.DeserializeObject(res.Html) as JObject;
                        bool ret = jData != null;
                        if (ret)
                        {
                            var code = (EnumErrorCode)CheckData.Check_Int(jData[Language.Lang_11262]);
                            if (code == EnumErrorCode.success)
                            {
                                success = true;
                            }
                        }
                    }
                    this.parentForm.InvokeOnUiThreadIfRequired(new Action(() =>
                    {
                        //Run script.
                        if (success)
                        {
                            this.parentForm.ExecuteJavascript(callback + Language.Lang_9778 + JsonConvert.SerializeObject(jData[Language.Lang_11286], Newtonsoft.Json.Formatting.None) + Language.Lang_9840);
                        }
                        else
                        {
                            //show error
                            this.parentForm.ExecuteJavascript(Language.Lang_102950 + Setting.String52 + Language.Lang_19316);
                        }
                    }));
                }
                catch (Exception ex)
                {
                    // A separate log prefix shows which save failed.
                    LogHelper.Log(Language.Lang_119496 + ex);
                }
            });
        }

    }
}
