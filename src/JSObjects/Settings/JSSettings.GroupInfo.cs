/*
 * Exposes group-management actions (reordering, inserting, deleting and updating groups) to the
 * page's JavaScript. All four methods run the same pipeline on a thread-pool task. Each posts the
 * caller's JSON unchanged to a server endpoint with authentication and judges success by the HTTP
 * status and the reply's ErrorCode. It then switches to parentForm's UI thread to call the page's
 * named callback with the reply's Data, or to show an alert. Results reach the page only through
 * that script call.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Forms;
using CefSharp.WinForms.Internals;
using LandaTix.Code.Common;
using LandaTix.Code.Enums;
using LandaTix.Code.JSObjects;
using LandaTix.Forms;
using LandaTix.Res;
using Mi.JavascriptMethodAttribute;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LandaTix.Code.JSObjects.Settings
{
    public partial class JSSettings
    {
        /// <summary>
        /// Sends a new group order; json is the request body built by the page, and callback names
        /// the JavaScript function that receives the server's Data on success.
        /// </summary>
        [JavascriptMethod]
        public void UpdateGroupOrder(string json, string callback)
        {
            // HttpPost_WithAuth is synchronous, so the work runs on a separate task. The method
            // returns at once, and the page learns the outcome only when callback or the alert
            // runs.
            Task.Factory.StartNew(() =>
            {
                try
                {
                    string url = Config.ServerURL + "/User/UpdateGroupOrder";
                    HttpResult res = HttpModule.HttpPost_WithAuth(url, json);

                    JObject jData = null;
                    bool success = false;
                    // Success needs all three: status 200, a body that parses to a JSON object (an
                    // array or scalar becomes null through the as-cast), and an ErrorCode equal to
                    // EnumErrorCode.success.
                    if (res.StatusCode == System.Net.HttpStatusCode.OK)
                    {
                        jData = JsonConvert.DeserializeObject(res.Html) as JObject;
                        if (jData != null)
                        {
                            // The ErrorCode token is converted by CheckData.Check_Int and cast to
                            // EnumErrorCode; only the success member sets success.
                            EnumErrorCode errCode = (EnumErrorCode)CheckData.Check_Int(jData["ErrorCode"]);
                            success = errCode == EnumErrorCode.success;
                        }
                    }
                    else
                    {
                        // Repeats the defaults set above, so a non-200 reply ends in the alert
                        // branch.
                        jData = null;
                        success = false;
                    }

                    // ExecuteJavascript goes through InvokeOnUiThreadIfRequired so the browser
                    // call runs on the form's UI thread. success and jData are read there from the
                    // closure after the request has finished.
                    parentForm.InvokeOnUiThreadIfRequired(() =>
                    {
                        if (success)
                        {
                            // The Data token is serialized without indentation as the argument of
                            // a call expression: callback "onOrderSaved" with Data {"Id":3} runs
                            // onOrderSaved({"Id":3}).
                            parentForm.ExecuteJavascript(callback + "(" + JsonConvert.SerializeObject(jData["Data"], Newtonsoft.Json.Formatting.None) + ")");
                        }
                        else
                        {
                            // On any failure the page gets an alert with the Setting.String52
                            // text, and its callback does not run.
                            parentForm.ExecuteJavascript("alert('" + Setting.String52 + "');");
                        }
                    });

                }
                catch (Exception ex)
                {
                    // An exception in the task is only logged; the page then receives neither the
                    // callback nor the alert.
                    LogHelper.Log("JSSetting.UpdateGroupOrder变更排序出错"+ ex.ToString());
                }
            }); 
        }



        /// <summary>
        /// Creates a group through the InsertGroupInfo endpoint; the success test and reply
        /// handling match UpdateGroupOrder, and only the endpoint and log text differ.
        /// </summary>
        [JavascriptMethod]
        public void InsertGroupInfo(string json, string callback)
        {
            Task.Factory.StartNew(() =>
            {
                try
                {
                    string url = Config.ServerURL + "/User/InsertGroupInfo";
                    HttpResult res = HttpModule.HttpPost_WithAuth(url, json);

                    JObject jData = null;
                    bool success = false;
                    if (res.StatusCode == System.Net.HttpStatusCode.OK)
                    {
                        jData = JsonConvert.DeserializeObject(res.Html) as JObject;
                        if (jData != null)
                        {
                            EnumErrorCode errCode = (EnumErrorCode)CheckData.Check_Int(jData["ErrorCode"]);
                            success = errCode == EnumErrorCode.success;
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
                            parentForm.ExecuteJavascript(callback + "(" + JsonConvert.SerializeObject(jData["Data"], Newtonsoft.Json.Formatting.None) + ")");
                        }
                        else
                        {
                            parentForm.ExecuteJavascript("alert('" + Setting.String52 + "');");
                        }
                    });

                }
                catch (Exception ex)
                {
                    LogHelper.Log("JSSetting.InsertGroupInfo新增分组出错" + ex.ToString());
                }
            });
        }


        /// <summary>
        /// Deletes a group through DeleteGroupInfo, with the same background task, status and
        /// ErrorCode checks, and UI-thread reply as the methods above.
        /// </summary>
        [JavascriptMethod]
        public void DeleteGroupInfo(string json, string callback)
        {
            Task.Factory.StartNew(() =>
            {
                try
                {
                    string url = Config.ServerURL + "/User/DeleteGroupInfo";
                    HttpResult res = HttpModule.HttpPost_WithAuth(url, json);

                    JObject jData = null;
                    bool success = false;
                    if (res.StatusCode == System.Net.HttpStatusCode.OK)
                    {
                        jData = JsonConvert.DeserializeObject(res.Html) as JObject;
                        if (jData != null)
                        {
                            EnumErrorCode errCode = (EnumErrorCode)CheckData.Check_Int(jData["ErrorCode"]);
                            success = errCode == EnumErrorCode.success;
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
                            parentForm.ExecuteJavascript(callback + "(" + JsonConvert.SerializeObject(jData["Data"], Newtonsoft.Json.Formatting.None) + ")");
                        }
                        else
                        {
                            parentForm.ExecuteJavascript("alert('" + Setting.String52 + "');");
                        }
                    });

                }
                catch (Exception ex)
                {
                    LogHelper.Log("JSSetting.DeleteGroupInfo删除分组出错" + ex.ToString());
                }
            });
        }



        /// <summary>
        /// Updates a group through UpdateGroupInfo using the identical pipeline, so a change to the
        /// success rule or reply format has to be made in all four methods to keep them consistent.
        /// </summary>
        [JavascriptMethod]
        public void UpdateGroupInfo(string json, string callback)
        {
            Task.Factory.StartNew(() =>
            {
                try
                {
                    string url = Config.ServerURL + "/User/UpdateGroupInfo";
                    HttpResult res = HttpModule.HttpPost_WithAuth(url, json);

                    JObject jData = null;
                    bool success = false;
                    if (res.StatusCode == System.Net.HttpStatusCode.OK)
                    {
                        jData = JsonConvert.DeserializeObject(res.Html) as JObject;
                        if (jData != null)
                        {
                            EnumErrorCode errCode = (EnumErrorCode)CheckData.Check_Int(jData["ErrorCode"]);
                            success = errCode == EnumErrorCode.success;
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
                            parentForm.ExecuteJavascript(callback + "(" + JsonConvert.SerializeObject(jData["Data"], Newtonsoft.Json.Formatting.None) + ")");
                        }
                        else
                        {
                            parentForm.ExecuteJavascript("alert('" + Setting.String52 + "');");
                        }
                    });

                }
                catch (Exception ex)
                {
                    // Logged under the UpdateGroupInfo name, which tells these failures apart from
                    // the other three methods' entries.
                    LogHelper.Log("JSSetting.UpdateGroupInfo更新分组出错" + ex.ToString());
                }
            });
        }
    }
}
