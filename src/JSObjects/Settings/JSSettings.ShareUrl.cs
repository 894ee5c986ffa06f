/*
 * Two JavaScript-callable handlers for the settings page, each posting the caller's JSON to a
 * server endpoint with authentication, reading an error-code field from the reply and then
 * switching to the form's UI thread. On success the JavaScript callback receives a result;
 * otherwise the page's Tip function is run. Any exception is only logged, so the callback is never
 * invoked in that case.
 */
using CefSharp;
using CefSharp.Internals;
using CefSharp.WinForms.Internals;
using LandaTix.Code.Common;
using LandaTix.Code.Enums;
using LandaTix.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Drawing;
using System.Net;
using ThoughtWorks.QRCode.Codec;

namespace LandaTix.Code.JSObjects.Settings
{
    /// <summary>
    /// 设置
    /// </summary>
    public partial class JSSettings
    {
        #region 修改密码

        /// <summary>
        /// 确定
        /// </summary>
        /// <param name="param"></param>
        /// <param name="callback"></param>
        public void UpdatePassword(string param, IJavascriptCallback callback)
        {
            try
            {
                string url = Config.ServerURL + Res.Setting.String1;
                // With a null or empty param nothing is sent and neither the callback nor a tip
                // runs.
                if (!string.IsNullOrEmpty(param))
                {
                    // The param must be a JSON array; any other JSON makes the deserialization
                    // throw into the catch.
                    HttpResult result = HttpModule.HttpPost_WithAuth(url, JsonConvert.DeserializeObject<JArray>(param));
                    // Stays false for a non-OK status, a non-object body or any error code other
                    // than success, so all these cases show the tip.
                    bool success = false;
                    if (result.StatusCode == HttpStatusCode.OK)
                    {
                        var json = JsonConvert.DeserializeObject(result.Html) as JObject;
                        if (json != null)
                        {
                            EnumErrorCode code = (EnumErrorCode)CheckData.Check_Int(json[Res.Common.String3]);
                            if (code == EnumErrorCode.success)
                            {
                                success = true;
                            }
                        }
                    }
                    // The flag is computed off the UI thread and captured by the closure, so only
                    // the outcome is marshaled.
                    parentForm.InvokeOnUiThreadIfRequired(() =>
                    {
                        if (success)
                        {
                            // On success the callback gets the original param string back.
                            callback.ExecuteAsync(param);
                        }
                        else
                        {
                            parentForm.ExecuteJavascript($"Tip('{Res.Setting.String1}');");
                        }
                    });
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log(Res.Setting.String3 + ex.ToString());
            }
        }

        #endregion

        #region 获取分享的url

        /// <summary>
        /// 获取分享的url
        /// </summary>
        /// <param name="param"></param>
        /// <param name="callback"></param>
        public void GetShareUrl(string param, IJavascriptCallback callback)
        {
            try
            {
                // Starts as error so that every path short of a successful reply falls to the tip
                // branch.
                EnumErrorCode code = EnumErrorCode.error;
                string purl = string.Empty, base64 = string.Empty;
                // Invalid or null JSON throws here, before any request, and ends in the catch.
                var pjson = JObject.Parse(param);
                string url = Config.ServerURL + Res.Setting.String5;
                HttpResult result = HttpModule.HttpPost_WithAuth(url, pjson);
                if (result.StatusCode == HttpStatusCode.OK)
                {
                    var json = JsonConvert.DeserializeObject(result.Html) as JObject;
                    if (json != null)
                    {
                        code = (EnumErrorCode)CheckData.Check_Int(json[Res.Common.String3]);
                        if (code == EnumErrorCode.success)
                        {
                            // If the reply lacks the data object, indexing it throws and the whole
                            // call ends in the catch.
                            string username = CheckData.Check_String(json[Res.Common.String4]["username"]);
                            // The share link joins the web base, a fixed segment, the caller's
                            // uid, another segment and the returned username.
                            purl = Config.WebURL + Res.Setting.String6 + CheckData.Check_String(pjson["uid"]) + Res.Setting.String7 + username;
                            //生成二维码
                            var qrCode = new QRCodeEncoder();
                            // Byte mode encodes the link's characters as raw bytes, each module is
                            // drawn 5 pixels wide, and level L is the lowest QR error correction.
                            qrCode.QRCodeEncodeMode = QRCodeEncoder.ENCODE_MODE.BYTE;
                            qrCode.QRCodeScale = 5;
                            qrCode.QRCodeVersion = 0;
                            qrCode.QRCodeErrorCorrect = QRCodeEncoder.ERROR_CORRECTION.L;
                            Image image = qrCode.Encode(purl);
                            base64 = CImageLibrary.ToBase64(image);
                        }
                    }
                }

                parentForm.InvokeOnUiThreadIfRequired(() =>
                {
                    if (code == EnumErrorCode.success)
                    {
                        // The callback receives compact JSON holding the share link and the QR
                        // image as base64.
                        callback.ExecuteAsync(JsonConvert.SerializeObject(new { url = purl, base64 = base64 }, Newtonsoft.Json.Formatting.None));
                    }
                    else
                    {
                        parentForm.ExecuteJavascript($"Tip('{Res.Setting.String52}');");
                    }
                });
            }
            catch (Exception ex)
            {
                // Errors from parsing, the request or QR encoding are logged here and the page
                // gets no response.
                LogHelper.Log(Res.Setting.String9 + ex.ToString());
            }
        }

        #endregion
    }
}
