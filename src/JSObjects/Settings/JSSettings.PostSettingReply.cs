/*
 * Connects page settings actions to the server. Two methods post a JSON string from the page to a
 * settings endpoint with auth and answer by running script in the parent form. A third fetches
 * five named string settings and hands them to a CefSharp JavaScript callback. Each counts a call
 * as successful only when the status is 200, the body parses to a JSON object and its code field
 * casts to EnumErrorCode.success. Replies go through InvokeOnUiThreadIfRequired, and exceptions
 * are logged, not rethrown.
 */
using LandaTix.Code.Common;
using LandaTix.Code.Enums;
using LandaTix.Code.Models;
using LandaTix.Res;
using CefSharp;
using CefSharp.WinForms.Internals;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Net;

namespace LandaTix.Code.JSObjects.Settings
{
    /// <summary>
    /// js调用的集合
    /// </summary>
    public partial class JSSettings
    {
        /// <summary>
        /// On success the page gets script built from callback and the response payload. On any
        /// failure it gets a fixed error script around Setting.String52, which does not use
        /// callback.
        /// </summary>
        private void PostSettingAndReply(string json, string callback)
        {
            try
            {
                string settingApi = Config.ServerURL + btFy13pd5uf4WC4h18.kgbOBx7BanbFa22Hp9.ol99ukmDA(128032);
                // The incoming json is parsed before posting, so malformed input throws here and
                // ends in the catch with no reply to the page.
                var result = HttpModule.HttpPost_WithAuth(settingApi, JsonConvert.DeserializeObject(json));
                bool success = false;
                JObject jData = null;
                // A non-200 status, a body that is not a JSON object (the as-cast yields null) and
                // a non-success code all leave success false.
                if (result.StatusCode == HttpStatusCode.OK)
                {
                    jData = JsonConvert.DeserializeObject(result.Html) as JObject;
                    if (jData != null)
                    {
                        var code = (EnumErrorCode)CheckData.Check_Int(jData[btFy13pd5uf4WC4h18.kgbOBx7BanbFa22Hp9.ol99ukmDA(11262)]);
                        if (code == EnumErrorCode.success)
                        {
                            success = true;
                        }
                    }
                }

                // success becomes true only after jData was found non-null, so the success branch
                // can index jData without a null check.
                parentForm.InvokeOnUiThreadIfRequired(() =>
                {
                    if (success)
                    {
                        // Formatting.None keeps the serialized payload on one line inside the
                        // fixed text around it.
                        parentForm.ExecuteJavascript(callback
                            + btFy13pd5uf4WC4h18.kgbOBx7BanbFa22Hp9.ol99ukmDA(9778)
                            + JsonConvert.SerializeObject(jData[btFy13pd5uf4WC4h18.kgbOBx7BanbFa22Hp9.ol99ukmDA(11286)], Formatting.None)
                            + btFy13pd5uf4WC4h18.kgbOBx7BanbFa22Hp9.ol99ukmDA(9840));
                    }
                    else
                    {
                        parentForm.ExecuteJavascript(btFy13pd5uf4WC4h18.kgbOBx7BanbFa22Hp9.ol99ukmDA(102950)
                            + Setting.String52
                            + btFy13pd5uf4WC4h18.kgbOBx7BanbFa22Hp9.ol99ukmDA(19316));
                    }
                });
            }
            catch (Exception ex)
            {
                // Only logged, so the page receives neither the callback script nor the error
                // script.
                LogHelper.Log(btFy13pd5uf4WC4h18.kgbOBx7BanbFa22Hp9.ol99ukmDA(128096) + ex.ToString());
            }
        }

        /// <summary>
        /// Same flow as PostSettingAndReply, with only the endpoint path and log prefix differing,
        /// so a change to the reply rules belongs in both.
        /// </summary>
        private void PostOtherSettingAndReply(string json, string callback)
        {
            try
            {
                string settingApi = Config.ServerURL + btFy13pd5uf4WC4h18.kgbOBx7BanbFa22Hp9.ol99ukmDA(128150);
                var result = HttpModule.HttpPost_WithAuth(settingApi, JsonConvert.DeserializeObject(json));
                bool success = false;
                JObject jData = null;
                if (result.StatusCode == HttpStatusCode.OK)
                {
                    jData = JsonConvert.DeserializeObject(result.Html) as JObject;
                    if (jData != null)
                    {
                        var code = (EnumErrorCode)CheckData.Check_Int(jData[btFy13pd5uf4WC4h18.kgbOBx7BanbFa22Hp9.ol99ukmDA(11262)]);
                        if (code == EnumErrorCode.success)
                        {
                            success = true;
                        }
                    }
                }

                parentForm.InvokeOnUiThreadIfRequired(() =>
                {
                    if (success)
                    {
                        parentForm.ExecuteJavascript(callback
                            + btFy13pd5uf4WC4h18.kgbOBx7BanbFa22Hp9.ol99ukmDA(9778)
                            + JsonConvert.SerializeObject(jData[btFy13pd5uf4WC4h18.kgbOBx7BanbFa22Hp9.ol99ukmDA(11286)], Formatting.None)
                            + btFy13pd5uf4WC4h18.kgbOBx7BanbFa22Hp9.ol99ukmDA(9840));
                    }
                    else
                    {
                        parentForm.ExecuteJavascript(btFy13pd5uf4WC4h18.kgbOBx7BanbFa22Hp9.ol99ukmDA(102950)
                            + Setting.String52
                            + btFy13pd5uf4WC4h18.kgbOBx7BanbFa22Hp9.ol99ukmDA(19316));
                    }
                });
            }
            catch (Exception ex)
            {
                LogHelper.Log(btFy13pd5uf4WC4h18.kgbOBx7BanbFa22Hp9.ol99ukmDA(128226) + ex.ToString());
            }
        }

        private void LoadSystemSettingParams(IJavascriptCallback callback)
        {
            try
            {
                JObject data = new JObject();
                List<object> paramList = new List<object>();
                paramList.Add(new SystemSettingParam<string>(btFy13pd5uf4WC4h18.kgbOBx7BanbFa22Hp9.ol99ukmDA(128292)));
                paramList.Add(new SystemSettingParam<string>(btFy13pd5uf4WC4h18.kgbOBx7BanbFa22Hp9.ol99ukmDA(128322)));
                paramList.Add(new SystemSettingParam<string>(btFy13pd5uf4WC4h18.kgbOBx7BanbFa22Hp9.ol99ukmDA(128360)));
                paramList.Add(new SystemSettingParam<string>(btFy13pd5uf4WC4h18.kgbOBx7BanbFa22Hp9.ol99ukmDA(128402)));
                paramList.Add(new SystemSettingParam<string>(btFy13pd5uf4WC4h18.kgbOBx7BanbFa22Hp9.ol99ukmDA(128428)));
                HttpResult result = this.GetSystemSettings(paramList);

                JObject jData = null;
                EnumErrorCode code = EnumErrorCode.error;
                if (result.StatusCode == HttpStatusCode.OK)
                {
                    jData = JsonConvert.DeserializeObject(result.Html) as JObject;
                    if (jData != null)
                    {
                        code = (EnumErrorCode)CheckData.Check_Int(jData[btFy13pd5uf4WC4h18.kgbOBx7BanbFa22Hp9.ol99ukmDA(11262)]);
                        if (code == EnumErrorCode.success)
                        {
                            // The payload array becomes a list of ParamItem, and
                            // Consts.ParamsToJObject turns it into one object stored under a
                            // single key of data.
                            List<ParamItem> items = jData[btFy13pd5uf4WC4h18.kgbOBx7BanbFa22Hp9.ol99ukmDA(11286)].ToObject<List<ParamItem>>();
                            data[btFy13pd5uf4WC4h18.kgbOBx7BanbFa22Hp9.ol99ukmDA(104744)] = Consts.ParamsToJObject(items);
                        }
                    }
                }

                // The callback runs whether or not the request succeeded. On failure data is still
                // the empty JObject from above, so the page must treat a missing key as failure.
                parentForm.InvokeOnUiThreadIfRequired(() =>
                {
                    callback.ExecuteWithParams(parentForm, 0.mQ9ouimMp(129318), data);
                });
            }
            catch (Exception ex)
            {
                // If an exception comes before the callback, such as a payload that cannot convert
                // to List<ParamItem>, the callback never runs.
                LogHelper.Log(btFy13pd5uf4WC4h18.kgbOBx7BanbFa22Hp9.ol99ukmDA(128458) + ex.ToString());
            }
        }
    }
}
