/*
 * Connects the page hosted in frmChooseApplet to the form and the server. checkAppletSend reads
 * the page's JSON, stores its "common_successfully" value in the form's Content and closes the
 * form with OK. wechatWxampLinkGet posts the page's JSON to the server on a background task. It
 * then answers the page on the UI thread, calling the named callback or running an error script.
 * Exceptions in either method are logged, not rethrown.
 */
using CefSharp.WinForms.Internals;
using LandaTix.Code.Common;
using LandaTix.Code.Enums;
using LandaTix.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Net;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace LandaTix.Code.JSObjects.Settings
{
    public class JSMPAppletObject
    {
        private frmChooseApplet parentForm;

        internal JSMPAppletObject(frmChooseApplet frm)
        {
            parentForm = frm;
        }

        public void checkAppletSend(string json)
        {
            try
            {
                JObject jData = JsonConvert.DeserializeObject<JObject>(json);

                // A JSON null literal gives no object, so the form stays open and Content is
                // unchanged.
                if (jData == null)
                    return;

                parentForm.Content = CheckData.Check_String(jData["common_successfully"]);
                // DialogResult is set before Close, so the caller of the dialog sees OK.
                parentForm.InvokeOnUiThreadIfRequired(new Action(() =>
                {
                    parentForm.DialogResult = DialogResult.OK;
                    parentForm.Close();
                }));
            }
            catch (Exception ex)
            {
                LogHelper.Log("func_requestWrongForm" + ex.ToString());
            }
        }

        public void wechatWxampLinkGet(string callback, string json)
        {
            // The blocking HTTP post runs off the calling thread, so the page's call returns at
            // once.
            Task.Run(() =>
            {
                try
                {
                    string ProcessURL = Config.ServerURL + "/DomainAction_thirdPartyQuery";
                    HttpResult hr = HttpModule.HttpPost_WithAuth(ProcessURL, JsonConvert.DeserializeObject(json));
                    // Success stays false for a non-200 status, a body that is not a JSON object,
                    // or any code other than success.
                    bool success = false;
                    JObject jData = null;
                    if (hr.StatusCode == HttpStatusCode.OK)
                    {
                        jData = JsonConvert.DeserializeObject(hr.Html) as JObject;
                        if (jData != null)
                        {
                            EnumErrorCode resFlag = (EnumErrorCode)CheckData.Check_Int(jData["common_successfully"]);
                            if (resFlag == EnumErrorCode.success)
                                success = true;
                        }
                    }
                    parentForm.InvokeOnUiThreadIfRequired(() =>
                    {
                        if (success)
                        {
                            // Example: callback "onLink" with link_data {"a":1} runs the script
                            // onLink({"a":1});.
                            parentForm.ExecuteJavascript(callback + "("
                                + Newtonsoft.Json.JsonConvert.SerializeObject(jData["link_data"], Newtonsoft.Json.Formatting.None)
                                + ");");
                        }
                        else
                        {
                            parentForm.ExecuteJavascript("strError" + Res.Setting.String1 + "strError");
                        }
                    });
                }
                catch (Exception ex)
                {
                    // An exception here ends the task before the UI step, so the page gets neither
                    // the callback nor the error script.
                    LogHelper.Log("func_requestWrongForm" + ex.ToString());
                }
            });
        }
    }
}
