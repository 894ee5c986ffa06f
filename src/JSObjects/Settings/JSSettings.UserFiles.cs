/*
 * Two handlers that the page's script can call with a JSON request and the name of a script
 * callback. Each one parses the request, reads its paging fields, posts the request to a server
 * endpoint with authorization, and checks the error code in the reply. On the UI thread, a
 * successful reply has the request's values copied into its data object, and that object is passed
 * to the callback as JSON. Any other outcome runs a script that carries a localized message.
 * Exceptions are logged.
 */
using CefSharp;
using CefSharp.WinForms.Internals;
using LandaTix.Code.Common;
using LandaTix.Code.Enums;
using LandaTix.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Net;

namespace LandaTix.Code.JSObjects.Settings
{
    public partial class JSSettings
    {
        /// <summary>
        /// Loads a page of user files for the page and hands the data object of the server reply to
        /// the named callback.
        /// </summary>
        public void GetUserFiles(string json, string callback)
        {
            try
            {
                JObject jo = JsonConvert.DeserializeObject<JObject>(json);
                int page = 0, size = 0, pid = 0;
                // A request that parses to null returns here before anything is posted, so neither
                // the callback nor the failure script runs.
                if (null == jo)
                {
                    return;
                }
                // These three request values are held so they can be written back onto the reply
                // after the post.
                page = CheckData.Check_Int(jo[StringHelper.GetResourcesString(49962)]);
                size = CheckData.Check_Int(jo[StringHelper.GetResourcesString(40020)]);
                pid = CheckData.Check_Int(jo[StringHelper.GetResourcesString(112024)]);
                string url = Config.ServerURL + StringHelper.GetResourcesString(132228);
                // The full request JSON is forwarded as it was sent, including any field beyond
                // the three read above.
                HttpResult hr = HttpModule.HttpPost_WithAuth(url, JsonConvert.DeserializeObject(json));
                bool success = false;
                JObject jData = null;
                // Success needs all three of these: an HTTP 200 status, a body that parses to a
                // JSON object, and an error-code field equal to EnumErrorCode.success. Any other
                // status, a body that is not an object, or any other code takes the failure
                // branch.
                if (hr.StatusCode == HttpStatusCode.OK)
                {
                    jData = JsonConvert.DeserializeObject(hr.Html) as JObject;
                    if (null != jData)
                    {
                        EnumErrorCode err = (EnumErrorCode)CheckData.Check_Int(jData[StringHelper.GetResourcesString(11262)]);
                        if (err == EnumErrorCode.success)
                        {
                            success = true;
                        }
                    }
                }
                // The script runs through the form on the UI thread, using the success flag and
                // reply captured from this thread.
                this.parentForm.InvokeOnUiThreadIfRequired(new Action(() =>
                {
                    if (success)
                    {
                        // The request's values overwrite any fields of the same name in the
                        // reply's data object, so the callback gets back the paging it asked for.
                        jData[StringHelper.GetResourcesString(11286)][StringHelper.GetResourcesString(49962)] = page;
                        jData[StringHelper.GetResourcesString(11286)][StringHelper.GetResourcesString(40020)] = size;
                        jData[StringHelper.GetResourcesString(11286)][StringHelper.GetResourcesString(112024)] = pid;
                        // The callback name is put into the script text exactly as given, with the
                        // serialized data object between two resource strings.
                        this.parentForm.ExecuteJavascript(callback + StringHelper.GetResourcesString(9778) + JsonConvert.SerializeObject(jData[StringHelper.GetResourcesString(11286)], Formatting.None) + StringHelper.GetResourcesString(9840));
                    }
                    else
                    {
                        this.parentForm.ExecuteJavascript(StringHelper.GetResourcesString(102950) + Res.Setting.String1 + StringHelper.GetResourcesString(19316));
                    }
                }));
            }
            catch (Exception ex)
            {
                // Parse, network and cast errors thrown on this thread end here with a log entry,
                // and no script is run for them.
                LogHelper.Log(StringHelper.GetResourcesString(132300) + ex.ToString());
            }
        }

        /// <summary>
        /// Works like the method above, but for the information on one file, and carries an extra
        /// id read from the request.
        /// </summary>
        public void GetUserFileInfos(string json, string callback)
        {
            try
            {
                JObject jo = JsonConvert.DeserializeObject<JObject>(json);
                int fid = 0, page = 0, size = 0, pid = 0;
                if (null == jo)
                {
                    return;
                }
                page = CheckData.Check_Int(jo[StringHelper.GetResourcesString(49962)]);
                size = CheckData.Check_Int(jo[StringHelper.GetResourcesString(40020)]);
                pid = CheckData.Check_Int(jo[StringHelper.GetResourcesString(112024)]);
                fid = CheckData.Check_Int(jo[StringHelper.GetResourcesString(132362)]);
                string url = Config.ServerURL + StringHelper.GetResourcesString(132372);
                HttpResult hr = HttpModule.HttpPost_WithAuth(url, JsonConvert.DeserializeObject(json));
                bool success = false;
                JObject jData = null;
                if (hr.StatusCode == HttpStatusCode.OK)
                {
                    jData = JsonConvert.DeserializeObject(hr.Html) as JObject;
                    if (null != jData)
                    {
                        EnumErrorCode err = (EnumErrorCode)CheckData.Check_Int(jData[StringHelper.GetResourcesString(11262)]);
                        if (err == EnumErrorCode.success)
                        {
                            success = true;
                        }
                    }
                }
                this.parentForm.InvokeOnUiThreadIfRequired(new Action(() =>
                {
                    if (success)
                    {
                        // All four request values, the extra id included, are copied into the
                        // reply's data object before the callback runs.
                        jData[StringHelper.GetResourcesString(11286)][StringHelper.GetResourcesString(112024)] = pid;
                        jData[StringHelper.GetResourcesString(11286)][StringHelper.GetResourcesString(49962)] = page;
                        jData[StringHelper.GetResourcesString(11286)][StringHelper.GetResourcesString(40020)] = size;
                        jData[StringHelper.GetResourcesString(11286)][StringHelper.GetResourcesString(132362)] = fid;
                        this.parentForm.ExecuteJavascript(callback + StringHelper.GetResourcesString(9778) + JsonConvert.SerializeObject(jData[StringHelper.GetResourcesString(11286)], Formatting.None) + StringHelper.GetResourcesString(9840));
                    }
                    else
                    {
                        // Unlike the first method, this failure script starts with the application
                        // name before its message.
                        this.parentForm.ExecuteJavascript(FSettings.APP_NAME + Res.Setting.String52 + StringHelper.GetResourcesString(19316));
                    }
                }));
            }
            catch (Exception ex)
            {
                LogHelper.Log(StringHelper.GetResourcesString(132442) + ex.ToString());
            }
        }
    }
}
