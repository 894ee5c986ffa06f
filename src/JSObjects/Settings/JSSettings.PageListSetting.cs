/*
 * Runs two JavaScript callbacks for the settings page, each on a thread-pool task, so the caller
 * returns at once. Each one parses the incoming JSON, posts it to an authenticated server endpoint
 * and counts the call as a success only when the status is OK, the body is a JSON object and its
 * errcode matches success. It then switches to the UI thread of parentForm to run a page script.
 * That script carries either the reply's data object or an error message from the Setting
 * resources. Exceptions are logged, and the page gets no reply.
 */
using CefSharp.WinForms.Internals;
using LandaTix.Code.Common;
using LandaTix.Code.Enums;
using LandaTix.Code.JSObjects.Common;
using LandaTix.Res;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Net;
using System.Threading.Tasks;

namespace LandaTix.Code.JSObjects.Settings
{
    /// <summary>
    /// JS回调通讯工具
    /// 获取消息提醒设置
    /// </summary>
    public partial class JSSettings
    {
        /// <summary>
        /// The paged user list is delivered by calling load_page_list on the page's .settings
        /// element.
        /// </summary>
        public void get_pageList(string json)
        {
            Task.Run(() =>
            {
                try
                {
                    JObject oJson = JsonConvert.DeserializeObject<JObject>(json);
                    // A JSON literal null deserializes to null, so the request is dropped without
                    // any reply.
                    if (oJson == null)
                        return;

                    string keyword = CheckData.Check_String(oJson["keyword"]);
                    int page = CheckData.Check_Int(oJson["page"]);
                    int size = CheckData.Check_Int(oJson["size"]);

                    string strUrl = Config.ServerURL + "/api/User/GetPageList";
                    HttpResult hResult = HttpModule.HttpPost_WithAuth(strUrl, new
                    {
                        page,
                        size,
                        keyword
                    });

                    bool success = false;
                    JObject jData = null;

                    // Any status other than 200 leaves success false and leads to the error
                    // script.
                    if (hResult.StatusCode == HttpStatusCode.OK)
                    {
                        jData = JsonConvert.DeserializeObject(hResult.Html) as JObject;
                        if (jData != null)
                        {
                            // errcode is read as an integer and cast to the enum, so any value
                            // that is not success fails the comparison.
                            EnumErrorCode eCode = (EnumErrorCode)CheckData.Check_Int(jData["errcode"]);
                            if (eCode == EnumErrorCode.success)
                            {
                                success = true;
                            }
                        }
                    }

                    // The script must run on the UI thread, so the success flag and jData computed
                    // on the task are captured and used here.
                    parentForm.InvokeOnUiThreadIfRequired(() =>
                    {
                        if (success)
                        {
                            // The requested page and size are written back into the reply's data.
                            // For example, a request for page 2 with size 20 comes back with those
                            // two values next to the server's results.
                            jData["data"]["page"] = page;
                            jData["data"]["size"] = size;
                            // Formatting.None keeps the JSON on one line, so it can be embedded as
                            // a JavaScript object argument.
                            parentForm.ExecuteJavascript("$('.settings').load_page_list(" + jData["data"].ToString(Formatting.None) + ");");
                        }
                        else
                            parentForm.ExecuteJavascript("showError('" + Setting.String1 + "');");
                    });
                }
                catch (Exception ex)
                {
                    LogHelper.Log("JSSettings.get_pageList Error:" + ex.ToString());
                }
            });
        }

        /// <summary>
        /// Sends the token read from the caller's JSON and passes the reply's data object to
        /// load_msg_setting.
        /// </summary>
        public void getSetting(string json)
        {
            Task.Run(() =>
            {
                try
                {
                    JObject oJson = JsonConvert.DeserializeObject<JObject>(json);

                    string token = CheckData.Check_String(oJson["token"]);

                    string strUrl = Config.ServerURL + "/api/User/GetCurrentUserSetting";
                    HttpResult hResult = HttpModule.HttpPost_WithAuth(strUrl, new
                    {
                        token
                    });

                    bool success = false;
                    JObject jData = null;

                    if (hResult.StatusCode == HttpStatusCode.OK)
                    {
                        jData = JsonConvert.DeserializeObject(hResult.Html) as JObject;
                        if (jData != null)
                        {
                            EnumErrorCode eCode = (EnumErrorCode)CheckData.Check_Int(jData["errcode"]);
                            if (eCode == EnumErrorCode.success)
                            {
                                success = true;
                            }
                        }
                    }

                    parentForm.InvokeOnUiThreadIfRequired(() =>
                    {
                        if (success)
                            parentForm.ExecuteJavascript("$('.settings').load_msg_setting(" + jData["data"].ToString(Formatting.None) + ");");
                        else
                            parentForm.ExecuteJavascript("showError('" + Setting.String52 + "');");
                    });
                }
                catch (Exception ex)
                {
                    LogHelper.Log("JSSettings.get_userSettings Error:" + ex.ToString());
                }
            });
        }
    }
}
