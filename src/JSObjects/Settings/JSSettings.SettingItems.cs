/*
 * Fetches or saves settings through authenticated POST requests to server endpoints made from
 * Config.ServerURL plus a per-method path, then reports the outcome to a page script. Each method
 * parses the reply as a JSON object and reads its error code field. On the UI thread it calls the
 * JavaScript function named by callback, passing either a string starting with "fail-" or the
 * reply's data field as compact JSON. GetSettingItems posts an empty body, while both save methods
 * forward the caller's JSON unchanged. The methods share only parentForm, so they can be called in
 * any order.
 */
using System;
using CefSharp;
using CefSharp.WinForms.Internals;
using System.Web;
using System.Drawing.Imaging;
using System.Windows.Forms;
using LandaTix.Code.Common;
using LandaTix.Forms;
using LandaTix.Code.Enums;
using LandaTix.Code.Net;
using System.Net;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using LandaTix.Code.Controls;

namespace LandaTix.Code.JSObjects.Settings
{
    public partial class JSSettings
    {
        /// <summary>
        /// 获取系统设置项目
        /// </summary>
        /// <param name="callback"></param>
        public void GetSettingItems(string callback)
        {
            try
            {
                // success stays false unless every check passes: an HTTP 200 status, a reply that
                // parses as a JSON object, and an error code equal to success. Any other status, a
                // non-object reply such as a JSON array, or any other code leads to the fail
                // branch.
                bool success = false;
                string url = Config.ServerURL + UrlConstant.url_getsettingitems;
                HttpResult result = HttpModule.HttpPost_WithAuth(url, "");
                JObject jData = null;
                if (result.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    // The "as JObject" cast yields null rather than throwing when the reply is
                    // valid JSON but not an object, and the null check below handles that case.
                    jData = JsonConvert.DeserializeObject(result.Html) as JObject;
                    if (jData != null)
                    {
                        EnumErrorCode code = (EnumErrorCode)CheckData.Check_Int(jData[EnumJson.errorcode.ToString()]);
                        success = code == EnumErrorCode.success;
                    }
                }

                //回调函数
                parentForm.InvokeOnUiThreadIfRequired(new Action(() =>
                {
                    // success can only be true after jData was assigned a non-null object, so the
                    // data branch never reads from a null jData.
                    if (!success)
                    {
                        //失败
                        parentForm.ExecuteJavascript(callback + "('fail-" + Res.Setting.String52 + "');");
                    }
                    else
                    {
                        //成功
                        parentForm.ExecuteJavascript(callback + "(" + JsonConvert.SerializeObject(jData[EnumJson.data.ToString()], Formatting.None) + ");");
                    }
                }));
            }
            catch (Exception ex)
            {
                // An exception thrown before the action is handed to InvokeOnUiThreadIfRequired
                // ends here after logging, so the page gets no callback at all.
                LogHelper.Log(Res.SysLog.exception + ex.ToString());
            }
        }

        /// <summary>
        /// 修改系统配置
        /// </summary>
        /// <param name="json"></param>
        public void SaveSettingValue(string json,string callback)
        {
            try
            {
                bool success = false;
                string url = Config.ServerURL + UrlConstant.url_savesettingvalue;
                // The caller's json string is sent as the request body as is, and nothing here
                // checks its shape.
                HttpResult result = HttpModule.HttpPost_WithAuth(url, json);
                JObject jData = null;
                if (result.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    jData = JsonConvert.DeserializeObject(result.Html) as JObject;
                    if (jData != null)
                    {
                        EnumErrorCode code = (EnumErrorCode)CheckData.Check_Int(jData[EnumJson.errorcode.ToString()]);
                        bool isok = code == EnumErrorCode.success;
                        if (isok)
                        {
                            success = true;
                        }
                    }
                }
                //回调函数
                parentForm.InvokeOnUiThreadIfRequired(new Action(() =>
                {
                    if (!success)
                    {
                        //失败
                        parentForm.ExecuteJavascript(callback + "('fail-" + Res.Setting.String52 + "');");
                    }
                    else
                    {
                        //成功
                        parentForm.ExecuteJavascript(callback + "(" + JsonConvert.SerializeObject(jData[EnumJson.data.ToString()], Formatting.None) + ");");
                    }
                }));
            }
            catch (Exception ex)
            {
                // As in GetSettingItems, a failure here is only logged and the callback is not
                // invoked.
                LogHelper.Log(Res.SysLog.exception + ex.ToString());
            }
        }


        /// <summary>
        /// 保存服务器基础配置
        /// </summary>
        /// <param name="json"></param>
        public void SaveBaseSettting(string json, string callback)
        {
            try
            {
                string url = Config.ServerURL + UrlConstant.url_savebasesettting;
                HttpResult result = HttpModule.HttpPost_WithAuth(url, json);
                // code starts as error, so a non-200 status or a non-object reply falls to the
                // fail branch. For example, a 500 response leaves code at error, and the callback
                // receives 'fail-' plus the resource message.
                EnumErrorCode code = EnumErrorCode.error;
                JObject jData = null;
                if (result.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    jData = JsonConvert.DeserializeObject(result.Html) as JObject;
                    if (jData != null)
                    {
                        // code only changes after jData has been parsed as an object, so a success
                        // code guarantees the data branch has a jData to read.
                        code = (EnumErrorCode)CheckData.Check_Int(jData[EnumJson.errorcode.ToString()]);
                    }
                }
                //回调函数
                parentForm.InvokeOnUiThreadIfRequired(new Action(() =>
                {
                    // The comparison runs inside the UI-thread action, using the code and jData
                    // values captured from the thread that made the request.
                    bool isok = code == EnumErrorCode.success;
                    if (!isok)
                    {
                        //失败
                        parentForm.ExecuteJavascript(callback + "('fail-" + Res.Setting.String52 + "');");
                    }
                    else
                    {
                        //成功
                        parentForm.ExecuteJavascript(callback + "(" + JsonConvert.SerializeObject(jData[EnumJson.data.ToString()], Formatting.None) + ");");
                    }
                }));
            }
            catch (Exception ex)
            {
                LogHelper.Log(Res.SysLog.exception + ex.ToString());
            }
        }
    }
}
