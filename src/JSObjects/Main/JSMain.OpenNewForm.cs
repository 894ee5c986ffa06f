/*
 * Three JavaScript-callable methods each post the page's JSON parameter text to a server path with
 * an authenticated POST. Each reads the numeric "code" field of the reply and then moves to
 * parentForm's UI thread. On success it runs the page's optional callback; on any other code or a
 * non-200 status it shows an Alert in the page. Exceptions, including malformed param or reply
 * text, are only logged, so neither the callback nor the alert runs.
 */
using CefSharp;
using CefSharp.WinForms.Internals;
using LandaTix.Code.Common;
using LandaTix.Code.Enums;
using LandaTix.Code.Helpers;
using LandaTix.Forms;
using LandaTix.Res;
using Newtonsoft.Json.Linq;
using System;
using System.Net;


namespace LandaTix.Code.JSObjects.Main
{
    public partial class JSMain
    {
        /// <summary>
        /// param must be JSON object text; it is parsed before the POST is made, so invalid text
        /// throws into the catch and no request is sent.
        /// </summary>
        public void OpenNewForm(string param, IJavascriptCallback callback = null)
        {
            try
            {
                //服务器验证
                string Url = Config.ServerURL + Setting.String52;
                var v = HttpModule.HttpPost_WithAuth(Url, JObject.Parse(param));
                // Starting at error means any path that never reads a code, such as a non-OK
                // status, ends in the alert branch.
                EnumErrorCode code = EnumErrorCode.error;
                if (v.StatusCode == HttpStatusCode.OK)
                {
                    JObject json = JObject.Parse(v.Html);
                    if (json != null)
                    {
                        // The reply's code field is turned into an int and cast to EnumErrorCode;
                        // only the success value runs the callback, and any other number, known or
                        // not, counts as failure.
                        code = (EnumErrorCode)CheckData.Check_Int(json["code"]);
                    }
                    else
                    {
                        code = EnumErrorCode.error;
                    }
                }
                else
                {
                    code = EnumErrorCode.error;
                }
                // The HTTP call runs on the calling thread; only the callback or alert step is
                // handed to parentForm's UI thread, and it runs directly if already there.
                this.parentForm.InvokeOnUiThreadIfRequired(() =>
                {
                    if (code == EnumErrorCode.success)
                    {
                        if (callback != null)
                        {
                            // ExecuteAsync is not awaited, so this method returns without waiting
                            // for the page's callback to finish.
                            callback.ExecuteAsync();
                        }
                    }
                    else
                    {
                        parentForm.ExecuteJavascript("Alert('" + Setting.String52 + " 打开窗口失败')");
                    }
                });
            }
            catch (Exception e)
            {
                // Only the log records this failure; the page gets neither callback nor alert.
                LogHelper.Log(Setting.String53 + e.ToString());
            }
        }
        /// <summary>
        /// Same flow as OpenNewForm, but against the fixed /OpenNewForm_Verify path and with its
        /// own log prefix.
        /// </summary>
        public void OpenNewForm_Verify(string param, IJavascriptCallback callback = null)
        {
            try
            {
                //服务器验证
                string Url = Config.ServerURL + "/OpenNewForm_Verify";
                var v = HttpModule.HttpPost_WithAuth(Url, JObject.Parse(param));
                EnumErrorCode code = EnumErrorCode.error;
                if (v.StatusCode == HttpStatusCode.OK)
                {
                    JObject result = JObject.Parse(v.Html);
                    if (result != null)
                    {
                        code = (EnumErrorCode)CheckData.Check_Int(result["code"]);
                    }
                }
                this.parentForm.InvokeOnUiThreadIfRequired(() =>
                {
                    // The test is inverted relative to the other two methods, but the outcomes
                    // match: failure alerts, success runs a non-null callback.
                    if (code != EnumErrorCode.success)
                    {
                        parentForm.ExecuteJavascript("Alert('" + Setting.String52 + " 打开窗口失败')");
                    }
                    else if (callback != null)
                    {
                        callback.ExecuteAsync();
                    }
                });
            }
            catch (Exception e)
            {
                LogHelper.Log("OpenNewForm_Verify error:" + e.ToString());
            }
        }
        /// <summary>
        /// Same flow as OpenNewForm, posting to the Setting.String53 path, with its own alert text
        /// and the Setting.String54 log prefix.
        /// </summary>
        public void OpenNewForm_Auth(string param, IJavascriptCallback callback = null)
        {
            try
            {
                //服务器验证
                string Url = Config.ServerURL + Setting.String53;
                var v = HttpModule.HttpPost_WithAuth(Url, JObject.Parse(param));
                EnumErrorCode code = EnumErrorCode.error;
                JObject jData;
                if (v.StatusCode == HttpStatusCode.OK)
                {
                    jData = JObject.Parse(v.Html);
                    if (jData != null)
                    {
                        code = (EnumErrorCode)CheckData.Check_Int(jData["code"]);
                    }
                    else
                    {
                        code = EnumErrorCode.error;
                    }
                }
                else
                {
                    // jData is not read after this if/else; this assignment only keeps it
                    // definitely assigned on the non-OK path.
                    jData = null;
                    code = EnumErrorCode.error;
                }
                this.parentForm.InvokeOnUiThreadIfRequired(() =>
                {
                    if (code == EnumErrorCode.success)
                    {
                        if (callback != null)
                        {
                            callback.ExecuteAsync();
                        }
                    }
                    else
                    {
                        parentForm.ExecuteJavascript("Alert('" + Setting.String53 + " 打开访问权限窗口失败')");
                    }
                });
            }
            catch (Exception e)
            {
                LogHelper.Log(Setting.String54 + e.ToString());
            }
        }
    }
}
