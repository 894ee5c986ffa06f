/*
 * Blacklist operations for the settings page: list, detail, remove and add. Each posts the page's
 * JSON with auth and reports back through JavaScript on the form. The first three run on the
 * thread pool via Task.Run and switch to the UI thread with InvokeOnUiThreadIfRequired; AddBlack
 * runs on the caller's thread and uses parentForm.Invoke. Success always means a parsed JSON
 * object whose code field equals EnumErrorCode.success, and the three pooled methods also require
 * HTTP 200. Exceptions are logged, except in AddBlack, where they are dropped.
 */
using CefSharp.WinForms.Internals;
using Microsoft.CSharp.RuntimeBinder;
using LandaTix.Code.Common;
using LandaTix.Code.Enums;
using LandaTix.Forms;
using LandaTix.Res;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Net;
using System.Threading.Tasks;

namespace LandaTix.Code.JSObjects.Settings
{
    /// <summary>
    /// 设置
    /// </summary>
    public partial class JSSettings
    {
        /// <summary>
        /// 黑名单获取
        /// </summary>
        /// <param name="json"></param>
        public void GetBlackList(string json)
        {
            // Reads the page's callback function name before the task starts. When json does not
            // parse to a JSON object, callbackData is null and callback stays empty.
            JObject callbackData = JsonConvert.DeserializeObject(json ?? string.Empty) as JObject;
            string callback = callbackData == null ? string.Empty : (string)callbackData["callback"];

            Task.Run(() =>
            {
                try
                {
                    // A null parse result ends the task here, with no request sent and no reply to
                    // the page.
                    JObject funcData = JsonConvert.DeserializeObject<JObject>(json);
                    if (funcData == null)
                    {
                        return;
                    }
                    // page and size are read only to be written back into the response's data
                    // object below; the request itself still sends the whole original json.
                    int page = CheckData.Check_Int(funcData["page"]);
                    int size = CheckData.Check_Int(funcData["size"]);

                    string requrl = Config.ServerURL + "/Friend/GetBlackList";

                    #region 发送请求
                    HttpResult result = HttpModule.HttpPost_WithAuth(requrl, JsonConvert.DeserializeObject(json));

                    bool sucess = false;
                    JObject jData = null;
                    bool isSuccess = result.StatusCode == System.Net.HttpStatusCode.OK;
                    if (isSuccess)
                    {
                        jData = JsonConvert.DeserializeObject(result.Html) as JObject;
                        if (jData != null)
                        {
                            sucess = (EnumErrorCode)CheckData.Check_Int(jData[ErrorCode._Code]) == EnumErrorCode.success;
                        }
                    }

                    parentForm.InvokeOnUiThreadIfRequired(() =>
                    {
                        if (sucess)
                        {
                            jData["data"]["page"] = page;
                            jData["data"]["size"] = size;
                            // The script is callback(data), with data serialized compactly, so the
                            // page function receives an object literal that now also carries page
                            // and size.
                            parentForm.ExecuteJavascript(callback + "(" + JsonConvert.SerializeObject(jData["data"], Newtonsoft.Json.Formatting.None) + ")");
                        }
                        else
                        {
                            // Every failure, whether a non-200 status, a non-object body or a
                            // non-success code, shows the same String1 text through showMessage.
                            parentForm.ExecuteJavascript("showMessage('" + Setting.String1 + "')");
                        }
                    });
                    #endregion 发送请求
                }
                catch (Exception ex)
                {
                    LogHelper.Log(SystemModel._Exception + ex.ToString());
                }
            });
        }

        /// <summary>
        /// 获取黑名单详细
        /// </summary>
        /// <param name="json"></param>
        public void GetBlackInfo(string json)
        {
            JObject callbackData = JsonConvert.DeserializeObject(json ?? string.Empty) as JObject;
            string callback = callbackData == null ? string.Empty : (string)callbackData["callback"];

            Task.Run(() =>
            {
                try
                {
                    string requrl = Config.ServerURL + "/Friend/GetInfo";

                    #region 发送请求
                    HttpResult result = HttpModule.HttpPost_WithAuth(requrl, JsonConvert.DeserializeObject(json));

                    // Same flow as GetBlackList without the page and size echo; only a success
                    // code sets sucess, and every other outcome shows String52.
                    bool sucess = false;
                    JObject jData = null;
                    bool isSuccess = result.StatusCode == System.Net.HttpStatusCode.OK;
                    if (isSuccess)
                    {
                        jData = JsonConvert.DeserializeObject(result.Html) as JObject;
                        if (jData != null)
                        {
                            EnumErrorCode code = (EnumErrorCode)CheckData.Check_Int(jData[ErrorCode._Code]);
                            bool isOk = code == EnumErrorCode.success;
                            if (isOk)
                            {
                                sucess = true;
                            }
                        }
                    }

                    parentForm.InvokeOnUiThreadIfRequired(() =>
                    {
                        if (sucess)
                        {
                            parentForm.ExecuteJavascript(callback + "(" + JsonConvert.SerializeObject(jData["data"], Newtonsoft.Json.Formatting.None) + ")");
                        }
                        else
                        {
                            parentForm.ExecuteJavascript("showMessage('" + Setting.String52 + "')");
                        }
                    });
                    #endregion 发送请求
                }
                catch (Exception ex)
                {

                    LogHelper.Log(SettingString.String35 + ex.ToString());
                }
            });
        }

        /// <summary>
        /// 删除黑名单
        /// </summary>
        /// <param name="json"></param>
        public void removeBlack(string json)
        {
            Task.Run(() =>
            {
                try
                {
                    string requrl = Config.ServerURL + "/Friend/RemoveBlack";

                    #region 发送请求
                    // removeBlack reads no callback name, because its reply is a fixed script
                    // rather than a page-named function.
                    HttpResult result = HttpModule.HttpPost_WithAuth(requrl, JsonConvert.DeserializeObject(json));

                    bool sucess = false;
                    JObject jData = null;
                    bool isSuccess = result.StatusCode == System.Net.HttpStatusCode.OK;
                    if (isSuccess)
                    {
                        jData = JsonConvert.DeserializeObject(result.Html) as JObject;
                        if (jData != null)
                        {
                            sucess = (EnumErrorCode)CheckData.Check_Int(jData[ErrorCode._Code]) == EnumErrorCode.success;
                        }
                    }
                    // JSCode_RemoveBlack is a format string whose {0} receives sucess;
                    // string.Format writes it as True or False.
                    parentForm.InvokeOnUiThreadIfRequired(() => parentForm.ExecuteJavascript(string.Format(SettingCode.JSCode_RemoveBlack, sucess)));


                    #endregion 发送请求
                }
                catch (Exception ex)
                {
                    LogHelper.Log(SystemModel._Exception + ex.ToString());
                }
            });
        }

        /// <summary>
        /// 添加黑名单
        /// </summary>
        /// <param name="json"></param>
        public void AddBlack(string json)
        {
            // Unlike the three methods above, this runs synchronously on the calling thread and
            // passes json to the request as the raw string.
            try
            {
                string requrl = Config.ServerURL + "/Friend/AddBlack";

                #region 发送请求
                HttpResult result = HttpModule.HttpPost_WithAuth(requrl, json);

                bool isSuccess = result.StatusCode == System.Net.HttpStatusCode.OK;
                // The body is parsed whatever the status code, so the outcome rests only on the
                // code field of the response.
                JObject jData = JsonConvert.DeserializeObject<JObject>(result.Html) as JObject;
                bool sucess = false;
                if (jData != null)
                {
                    sucess = (EnumErrorCode)CheckData.Check_Int(jData[ErrorCode._Code]) == EnumErrorCode.success;
                }
                // parentForm.Invoke blocks until the UI thread has run the script, which gets True
                // or False in place of {0} in JSCode_AddBlack.
                parentForm.Invoke(new Action(() => parentForm.ExecuteJavascript(string.Format(SettingCode.JSCode_AddBlack, sucess))));

                #endregion 发送请求
            }
            catch (Exception)
            {
            }
        }
    }
}
