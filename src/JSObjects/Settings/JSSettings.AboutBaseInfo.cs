/*
 * Bridges settings calls from the embedded browser page to a remote account service and answers
 * the page by running script on the parent form. getBaseInfo, getSettingInfo and saveSetting each
 * start a new thread, post the page's JSON to an authenticated endpoint built from
 * Res.Editon.IdentityHost and Config's AccountID, SID and OperatorID, and then turn the reply into
 * a success or error code. That code is read back on the UI thread, where a script assembled from
 * Res.Setting pieces is executed. Any exception on the worker thread is logged, and then no script
 * runs.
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
using System.Threading;

namespace LandaTix.Code.JSObjects.Settings
{
    /// <summary>
    /// js调用C# 代码回调类
    /// </summary>
    public partial class JSSettings
    {
        /// <summary>
        /// 检测更新
        /// </summary>
        /// <param name="param"></param>
        /// <param name="callback"></param>
        public void checkUpadte(object param, IJavascriptCallback callback)
        {

        }

        /// <summary>
        /// 获取关于信息
        /// </summary>
        /// <param name="param"></param>
        /// <param name="callback"></param>
        public void getAboutInfo(object param, IJavascriptCallback callback)
        {

        }

        /// <summary>
        /// 获取基本设置信息
        /// </summary>
        /// <param name="param"></param>
        /// <param name="callback"></param>
        public void getBaseInfo(string param, IJavascriptCallback callback)
        {
            // The request runs on a new thread, so the caller returns at once and the reply
            // reaches the page only through ExecuteJavascript, not through the callback argument.
            new Thread(delegate ()
            {
                // Declared outside the try so the UI delegate below can capture it; it is always
                // set to error before the success check.
                EnumErrorCode code;
                try
                {
                    string url = (Res.Editon.IdentityHost + "/Account/GetSoftSettingInfo?AccountID=" + Config.AccountID + "&SID=" + Config.SID + "&OperatorID=" + Config.OperatorID);
                    // The param string is parsed by Json.NET into an object before posting; text
                    // that is not valid JSON throws here and ends in the catch below.
                    HttpResult result = HttpModule.HttpPost_WithAuth(url, JsonConvert.DeserializeObject(param));  //获取前端post数据
                    code = EnumErrorCode.error;
                    bool b = result.StatusCode == System.Net.HttpStatusCode.OK;
                    JObject _jData;
                    // Success needs all three: HTTP 200, a body that parses to a JSON object, and
                    // a "code" value that CheckData.Check_Bool reports as false. A 500 reply, or a
                    // body such as "[1]" that parses to an array, leaves the code at error.
                    if (b && (_jData = JsonConvert.DeserializeObject(result.Html) as JObject) != null && !CheckData.Check_Bool(_jData["code"]))//返回此消息证明js调用回调成功，如果以下代码出现异常则不返回调用失败
                    {
                        code = EnumErrorCode.success;
                    }

                    // Script must run on the form's UI thread, so the delegate is marshalled there
                    // when called from this worker thread.
                    parentForm.InvokeOnUiThreadIfRequired(new Action(delegate ()
                    {
                        if (code == EnumErrorCode.success)
                        {
                            parentForm.ExecuteJavascript(LogHelper.AddBeginDot(Res.Setting.String2));
                        }
                        else
                        {
                            // The error script joins three Res.Setting pieces, with String52
                            // between two dotted parts.
                            parentForm.ExecuteJavascript(LogHelper.AddBeginDot(Res.Setting.String1) + Res.Setting.String52 + LogHelper.AddBeginDot(Res.Setting.String8));
                        }
                    }));
                }
                catch (Exception ex)
                {
                    // Logged only; the page receives neither the success nor the error script.
                    LogHelper.Log("JSSettings.getSettingInfo=" + ex.ToString());
                }
            }).Start();
        }

        /// <summary>
        /// 获取基本设置信息
        /// </summary>
        /// <param name="param"></param>
        /// <param name="callback"></param>
        public void getSettingInfo(string param, IJavascriptCallback callback)
        {
            // Builds the same URL and follows the same flow and result check as getBaseInfo.
            new Thread(delegate ()
            {
                EnumErrorCode code;
                try {

                    string url = (Res.Editon.IdentityHost + "/Account/GetSoftSettingInfo?AccountID=" + Config.AccountID + "&SID=" + Config.SID + "&OperatorID=" + Config.OperatorID);
                    HttpResult result = HttpModule.HttpPost_WithAuth(url, JsonConvert.DeserializeObject(param));  //获取前端post数据
                    code = EnumErrorCode.error;
                    bool b = result.StatusCode == System.Net.HttpStatusCode.OK;
                    JObject _jData;
                    if (b && (_jData = JsonConvert.DeserializeObject(result.Html) as JObject) != null && !CheckData.Check_Bool(_jData["code"]))//返回此消息证明js成功，如果以下代码出现异常则不返回调用失败
                    {
                        code = EnumErrorCode.success;
                    }

                    parentForm.InvokeOnUiThreadIfRequired(new Action(delegate ()
                    {
                        if (code == EnumErrorCode.success)
                        {
                            parentForm.ExecuteJavascript(LogHelper.AddBeginDot(Res.Setting.String2));
                        }
                        else
                        {
                            parentForm.ExecuteJavascript(LogHelper.AddBeginDot(Res.Setting.String1) + Res.Setting.String52 + LogHelper.AddBeginDot(Res.Setting.String8));
                        }
                    }));
                }
                catch (Exception ex)
                {
                    LogHelper.Log("JSSettings.getSettingInfo=" + ex.ToString());
                }
            }).Start();
        }

        /// <summary>
        /// 保存设置
        /// </summary>
        /// <param name="param"></param>
        /// <param name="callback"></param>
        public void saveSetting(object param, IJavascriptCallback callback)
        {
            new Thread(delegate ()
            {
                try {
                    EnumErrorCode code = EnumErrorCode.error;
                    // Set to null here because the UI delegate captures it, and C# needs a
                    // captured local to be definitely assigned.
                    JObject _jData = null;
                    string url = (Res.Editon.IdentityHost + "/Account/SSSaveSoftSettingInfo?AccountID=" + Config.AccountID + "&SID=" + Config.SID + "&OperatorID=" + Config.OperatorID);
                    // param is cast with "as", so a value that is not a string reaches
                    // DeserializeObject as null.
                    var result = HttpModule.HttpPost_WithAuth(url, JsonConvert.DeserializeObject(param as string));  //获取前端post数据
                    bool b = result.StatusCode == System.Net.HttpStatusCode.OK;
                    if (b && (_jData = JsonConvert.DeserializeObject(result.Html) as JObject) != null && !CheckData.Check_Bool(_jData["code"]))//返回此消息证明js调用回调成功，如果以下代码出现异常则不返回调用失败
                    {
                        code = EnumErrorCode.success;
                    }

                    // Control.Invoke is synchronous, so this worker thread waits until the UI
                    // delegate finishes.
                    parentForm.Invoke(new Action(delegate ()
                    {
                        if (code == EnumErrorCode.success)
                        {
                            string rdata= (string)CheckData.Check_String(_jData["data"]);
                            // The reply's "data" token is serialized as compact JSON and placed
                            // between String5 and String55, so data {"a":1} is inserted into the
                            // script as {"a":1}.
                            parentForm.ExecuteJavascript(LogHelper.AddBeginDot(Res.Setting.String5) + JsonConvert.SerializeObject(_jData["data"], Formatting.None) + LogHelper.AddBeginDot(Res.Setting.String55) );
                        }
                        else
                        {
                            parentForm.ExecuteJavascript(LogHelper.AddBeginDot(Res.Setting.String1) + Res.Setting.String1 + LogHelper.AddBeginDot(Res.Setting.String8));
                        }
                    }));
                }
                catch (Exception ex)
                {
                    // A failed request, bad JSON or a UI-side error all end here, and no script is
                    // sent to the page.
                    LogHelper.Log("JSSettings.saveSetting=" + ex.ToString());
                }
            }).Start();

        }


    }
}
