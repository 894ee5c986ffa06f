/*
 * Two methods on the settings object each do their work on a long-running background task, then
 * switch to parentForm's UI thread to run JavaScript. UserLogout posts the given JSON with
 * authentication to the server's logout endpoint. It then either calls the named callback with the
 * response's data or shows an alert. QRCodeDownload renders the show_url field as a QR image and
 * passes it to the callback as a Base64 string. When an exception is thrown, only a log entry is
 * written and no JavaScript runs.
 */
using CefSharp.WinForms.Internals;
using LandaTix.Code.Common;
using LandaTix.Code.Enums;
using LandaTix.Res;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Threading.Tasks;
using ThoughtWorks.QRCode.Codec;

namespace LandaTix.Code.JSObjects.Settings
{
    public partial class JSSettings
    {

        public void UserLogout(string json,string callback)
        {
            // success and jData are captured by both lambdas, so the UI-thread action sees the
            // values set by the background work.
            bool success = false;
            JObject jData = null;
            Task.Factory.StartNew(() =>
            {
                try
                {
                    string url = Config.ServerURL + "/chat_client/setting/user_logout";
                    HttpResult result = HttpModule.HttpPost_WithAuth(url, JsonConvert.DeserializeObject(json));
                    if (result.StatusCode == System.Net.HttpStatusCode.OK)
                    {
                        jData = JsonConvert.DeserializeObject(result.Html) as JObject;
                        bool bData = (jData != null);
                        if (bData)
                        {
                            // nCode goes through Check_Int and is cast to EnumErrorCode; an OK
                            // status with any code other than success still ends in the alert.
                            EnumErrorCode code = (EnumErrorCode)Code.Common.CheckData.Check_Int(jData["nCode"]);
                            if (code == EnumErrorCode.success)
                            {
                                success = true;
                            }
                        }
                    }
                    else
                    {
                        success = false;
                    }
                    parentForm.InvokeOnUiThreadIfRequired(new Action(()=> {
                        if (success) {
                            // The callback is called with 0 as its first argument and the
                            // response's data field, serialized as compact JSON, as its second.
                            parentForm.ExecuteJavascript(callback + "(0," + JsonConvert.SerializeObject(jData["data"], Formatting.None) + ");");
                            return;
                        }
                        // The alert text is the Setting resource String52.
                        parentForm.ExecuteJavascript("alert('" + Setting.String52 + "');");
                    }));
                }
                catch (Exception ex)
                {
                    // The log entry is the endpoint URL followed by the exception text.
                    LogHelper.Log(Config.ServerURL + "/chat_client/setting/user_logout" + ex.ToString());
                }
            }, TaskCreationOptions.LongRunning);

        }

        public void QRCodeDownload(string json,string callback)
        {
            string show_url = "";
            Task.Factory.StartNew(() =>
            {
                try
                {
                    JObject jData = JsonConvert.DeserializeObject<JObject>(json);
                    string txtQR = "";
                    // If json deserializes to null, nothing is encoded and the callback is never
                    // called.
                    bool bData = (jData == null ? false : true);
                    if (bData)
                    {
                        txtQR = CheckData.Check_String(jData["show_url"]);
                        QRCodeEncoder qrCodeEncoder = new QRCodeEncoder();
                        qrCodeEncoder.QRCodeEncodeMode = ThoughtWorks.QRCode.Codec.QRCodeEncoder.ENCODE_MODE.BYTE;
                        // The image is drawn in byte mode at scale 5 with error-correction level
                        // M.
                        qrCodeEncoder.QRCodeScale = 5;
                        qrCodeEncoder.QRCodeVersion = 0;
                        qrCodeEncoder.QRCodeErrorCorrect = ThoughtWorks.QRCode.Codec.QRCodeEncoder.ERROR_CORRECTION.M;
                        System.Drawing.Image image = qrCodeEncoder.Encode(txtQR);
                        show_url = Code.Common.CImageLibrary.ToBase64(image);

                        parentForm.InvokeOnUiThreadIfRequired(new Action(() =>
                        {
                            // The Base64 string is wrapped in single quotes and passed as the
                            // callback's only argument.
                            parentForm.ExecuteJavascript(callback + "('" + show_url + "');");
                        }));
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.Log("/chat_client/setting/update_password" + ex.ToString());
                }
            }, TaskCreationOptions.LongRunning);

        }

    }
}
