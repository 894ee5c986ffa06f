/*
 * Two JavaScript-callable methods that read and update the user's signature through an
 * authenticated POST to the server's ClientApi endpoint. Each one runs its request inline on the
 * calling thread and reads the error code from the JSON reply. It then switches to the form's UI
 * thread to show a message through page script. The read method builds its request body from its
 * own method info and hands the returned data to the JS callback. The update method posts the
 * caller's string as is and shows the returned data instead of calling back. Exceptions from the
 * request or from parsing are logged.
 */
using System;
using System.Reflection;
using System.Windows.Forms;
using CefSharp;
using CefSharp.WinForms;
using CefSharp.WinForms.Internals;
using LandaTix.Code.Common;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using LandaTix.Res;
using LandaTix.Code.Enums;
using LandaTix.Forms;

namespace LandaTix.Code.JSObjects.Settings
{
    public partial class JSSettings
    {
        /// <summary>
        /// 获取个性签名
        /// </summary>
        public void getSignaturetGetSignature(IJavascriptCallback callback)
        {
            MethodBase method = MethodBase.GetCurrentMethod();
            // The request body is built by passing this method's reflection info to GetPRC.
            string param = CommonProtocol.GetPRC(method);
            // The Action is invoked at once, so the HTTP call blocks the thread that called this
            // method rather than starting a background task.
            new Action(() =>
            {
                try
                {
                    string url = Config.ServerURL + "/ClientApi.ashx";
                    JObject jData = null;
                    EnumErrorCode code;
                    HttpResult result = HttpModule.HttpPost_WithAuth(url, param);    //result是post提交时候返回结果
                    // Any non-200 status becomes EnumErrorCode.error with jData left null; jData
                    // is read only on the success branch, so a null is never indexed there.
                    if (result.StatusCode == System.Net.HttpStatusCode.OK)
                    {
                        jData = JObject.Parse(result.Html);
                        // Check_Int turns the reply's error-code token into an int, which is then
                        // cast to the enum.
                        code = (EnumErrorCode)CheckData.Check_Int(jData[ConstString.ERR_CODE]);
                    }
                    else
                    {
                        jData = null;
                        code = EnumErrorCode.error;
                    }
                    // Script execution and the callback run on the UI thread.
                    parentForm.InvokeOnUiThreadIfRequired(() =>
                    {
                        bool success = code == EnumErrorCode.success;
                        if (success)
                        {
                            parentForm.ExecuteJavascript("showMessage(" + Setting.String51 + ")");
                            // Only the success path calls the callback, passing the data token as
                            // compact JSON along with the code; on failure or exception the
                            // callback never fires.
                            callback.ExecuteAsync(JsonConvert.SerializeObject(jData[ConstString.DATA], Formatting.None), code);
                        }
                        else
                        {
                            parentForm.ExecuteJavascript("showMessage(null," + JsonConvert.SerializeObject(Setting.String1) + ")");
                        }
                    });

                }
                catch (Exception ex)
                {
                    // If the reply body fails to parse, the flow ends here, and the page gets
                    // neither a message nor a callback.
                    LogHelper.Log("调用获取个性签名查询失败," + ex.ToString());
                }
            })();
        }

        /// <summary>
        /// 设置个性签名
        /// </summary>
        public void setSignatureSetSignature(string param, IJavascriptCallback callback)
        {
            new Action(() =>
            {
                try
                {
                    string url = Config.ServerURL + "/ClientApi.ashx";
                    JObject jData = null;
                    EnumErrorCode code;
                    // The string from the page is posted unchanged as the request body.
                    HttpResult result = HttpModule.HttpPost_WithAuth(url, param);    //result是post提交时候返回结果
                    if (result.StatusCode == System.Net.HttpStatusCode.OK)
                    {
                        jData = JObject.Parse(result.Html);
                        code = (EnumErrorCode)CheckData.Check_Int(jData[ConstString.ERR_CODE]);
                    }
                    else
                    {
                        jData = null;
                        code = EnumErrorCode.error;
                    }
                    parentForm.InvokeOnUiThreadIfRequired(() =>
                    {
                        bool success = code == EnumErrorCode.success;
                        if (success)
                        {
                            // The returned data becomes the message argument; this method never
                            // invokes its callback parameter.
                            parentForm.ExecuteJavascript("showMessage(" + JsonConvert.SerializeObject(jData[ConstString.DATA], Formatting.None) + ")");
                        }
                        else
                        {
                            parentForm.ExecuteJavascript("showMessage(null," + JsonConvert.SerializeObject(Setting.String1) + ")");
                        }
                    });

                }
                catch (Exception ex)
                {
                    LogHelper.Log("调用设置个性签名失败," + ex.ToString());
                }
            })();
        }


    }

}
