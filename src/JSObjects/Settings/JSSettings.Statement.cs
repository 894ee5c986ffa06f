/*
 * GetList, GetStatement and Save each post the page's JSON to a Settings endpoint with
 * authentication and judge the reply by its code field. Each then moves to the UI thread and
 * either calls the named script function or shows an alert. GetList passes the whole reply object,
 * GetStatement passes only its data, and Save passes its data with the request's page and size
 * added. EncodeJsStringContent escapes raw server text so it fits inside a single-quoted script
 * string for GetList's error alert. Exceptions are only logged.
 */
using LandaTix.Code.Common;
using LandaTix.Code.Enums;
using LandaTix.Forms;
using LandaTix.Res;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Net;
using CefSharp.WinForms.Internals;
using System.Windows.Forms;

namespace LandaTix.Code.JSObjects.Settings
{
    public partial class JSSettings
    {
        #region GetList
        public void GetList(string json, string callback)
        {
            try
            {
                string url = Config.ServerURL + "/Settings/GetList";
                // The JSON text is parsed again here and posted as the body. Invalid JSON throws
                // and ends in the log.
                var resultAPI = HttpModule.HttpPost_WithAuth(url, JsonConvert.DeserializeObject(json));

                bool success = false;
                JObject jData = null;
                if (resultAPI.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    jData = JsonConvert.DeserializeObject(resultAPI.Html) as JObject;
                    if (jData != null)
                    {
                        EnumErrorCode code = (EnumErrorCode)CheckData.Check_Int(jData["code"]);
                        if (code == EnumErrorCode.success)
                        {
                            success = true;
                        }
                    }
                }
                else
                {
                    jData = null;
                    success = false;
                }

                parentForm.InvokeOnUiThreadIfRequired(() =>
                {
                    if (success)
                    {
                        if (jData != null)
                        {
                            // Builds a call of the form name({...}), with the full reply, code
                            // included, as a single compact JSON argument.
                            parentForm.ExecuteJavascript(callback + "(" + JsonConvert.SerializeObject(jData, Formatting.None) + ")");
                        }
                        else
                        {
                            parentForm.ExecuteJavascript(callback + "(null)");
                        }
                    }
                    else
                    {
                        // The raw response body is escaped before it goes inside the quotes, so a
                        // quote or line break in it cannot end the string early. A null body
                        // becomes empty.
                        parentForm.ExecuteJavascript("alert('" + Setting.String52 + EncodeJsStringContent(resultAPI.Html) + "')");
                    }
                });
            }
            catch (Exception ex)
            {
                LogHelper.Log("JSSettings.GetList error: " + ex.ToString());
            }
        }
        #endregion

        #region  GetStatement
        public void GetStatement(string json, string callback)
        {
            try
            {
                string url = Config.ServerURL + "/Settings/GetStatement";
                var resultAPI = HttpModule.HttpPost_WithAuth(url, JsonConvert.DeserializeObject(json));

                bool success = false;
                JObject jData = null;
                if (resultAPI.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    jData = JsonConvert.DeserializeObject(resultAPI.Html) as JObject;
                    if (jData != null)
                    {
                        EnumErrorCode code = (EnumErrorCode)CheckData.Check_Int(jData["code"]);
                        if (code == EnumErrorCode.success)
                        {
                            success = true;
                        }
                    }
                }
                else
                {
                    jData = null;
                    success = false;
                }

                parentForm.InvokeOnUiThreadIfRequired(() =>
                {
                    if (success)
                    {
                        // Only the data member is passed. If the reply has no data member,
                        // SerializeObject of null gives the text null, so the call becomes
                        // name(null).
                        parentForm.ExecuteJavascript(callback + "(" + JsonConvert.SerializeObject(jData["data"], Formatting.None) + ")");
                    }
                    else
                    {
                        // Unlike GetList, this alert does not include the server's body.
                        parentForm.ExecuteJavascript("alert('" + Setting.String52 + "')");
                    }
                });
            }
            catch (Exception ex)
            {
                LogHelper.Log("JSSettings.GetStatement error: " + ex.ToString());
            }
        }
        #endregion
        
        #region Save
        public void Save(string json, string callback)
        {
            try
            {
                JObject jData = JsonConvert.DeserializeObject<JObject>(json);
                // A JSON null input skips everything, so no request is sent and the page gets no
                // answer.
                if (jData != null)
                {
                    // These are read from the request so they can be written back into the
                    // returned data.
                    int page = CheckData.Check_Int(jData["page"]);
                    int size = CheckData.Check_Int(jData["size"]);

                    string url = Config.ServerURL + "/Settings/Save";
                    var resultAPI = HttpModule.HttpPost_WithAuth(url, JsonConvert.DeserializeObject(json));

                    bool success = false;
                    JObject data = null;
                    if (resultAPI.StatusCode == System.Net.HttpStatusCode.OK)
                    {
                        data = JsonConvert.DeserializeObject(resultAPI.Html) as JObject;
                        if (data != null)
                        {
                            EnumErrorCode code = (EnumErrorCode)CheckData.Check_Int(data["code"]);
                            if (code == EnumErrorCode.success)
                            {
                                success = true;
                            }
                        }
                    }
                    else
                    {
                        data = null;
                        success = false;
                    }

                    parentForm.InvokeOnUiThreadIfRequired(() =>
                    {
                        if (success)
                        {
                            data["data"]["page"] = page;
                            data["data"]["size"] = size;
                            parentForm.ExecuteJavascript(callback + "(" + JsonConvert.SerializeObject(data["data"], Formatting.None) + ")");
                        }
                        else
                        {
                            // The failure alert uses a different message resource from GetList and
                            // GetStatement.
                            parentForm.ExecuteJavascript("alert('" + Setting.String1 + "')");
                        }
                    });
                }            
            }
            catch (Exception ex)
            {
                LogHelper.Log("JSSettings.Save error: " + ex.ToString());
            }
        }
        #endregion

        /// <summary>
        /// Returns a value escaped for a single-quoted script string, without the surrounding
        /// quotes.
        /// </summary>
        private static string EncodeJsStringContent(string value)
        {
            // With ' as the quote character, JsonConvert.ToString wraps the value in single quotes
            // and escapes it. For example, a'b becomes 'a\'b'.
            string quoted = JsonConvert.ToString(value ?? string.Empty, '\'');
            // Dropping the first and last characters removes the two wrapping quotes, so 'a\'b'
            // becomes a\'b. An empty value gives '' and then the empty string.
            return quoted.Substring(1, quoted.Length - 2);
        }
    }
}
