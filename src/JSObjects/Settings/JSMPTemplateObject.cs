/*
 * Bridges a web page hosted in frmMPTemplate to native code. The page calls these public methods
 * with JSON strings, and results go back to it by running script in the form. checkTemplateSend
 * copies the chosen template's content and app data onto the form and closes it with an OK result.
 * The three wechat methods share one pattern. On a pool task, each posts the page's JSON to a
 * server endpoint with auth. It counts as success only when the HTTP status is OK and the body's
 * error code is success. Then, on the UI thread, it either calls the page's callback with the
 * result data or shows an alert.
 */
using System;
using LandaTix.Forms;
using LandaTix.Code.Common;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using CefSharp.WinForms.Internals;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace LandaTix.Code.JSObjects.Settings
{
    public class JSMPTemplateObject
    {
        /// <summary>
        /// The form that receives template values and runs script for every method. It is set once,
        /// by a constructor that only code in this assembly can call.
        /// </summary>
        frmMPTemplate parentForm;

        internal JSMPTemplateObject(frmMPTemplate frm)
        {
            parentForm = frm;
        }

        /// <summary>
        /// 公众平台，检测发送模板
        /// </summary>
        /// <param name="json"></param>
        public void checkTemplateSend(string json)
        {
            try
            {
               
                // Deserializing the JSON literal null yields a null JObject, which is treated as
                // the user cancelling: nothing on the form is changed and it stays open.
                JObject jData = JsonConvert.DeserializeObject<JObject>(json);
                bool isCancel = jData == null;
                if (isCancel)
                {
                    //用户取消发送
                    return;
                }
                else
                {
                    // Both fields are assigned before the close is queued, so they are already in
                    // place when the caller sees DialogResult.OK.
                    parentForm.Content = CheckData.Check_String(jData[Res.Define.MP_TEMPLATE_CONTENT]);
                    parentForm.AppData = CheckData.Check_String(jData[Res.Define.MP_TEMPLATE_APPDATA]);
                    // Setting DialogResult and closing touch the WinForms control, so they are
                    // marshalled onto the UI thread when this is called from another thread.
                    parentForm.InvokeOnUiThreadIfRequired(new Action(() =>
                    {
                        parentForm.DialogResult = DialogResult.OK;
                        parentForm.Close();
                    }));
                }
            }
            catch (Exception e)
            {
                // Any failure, such as malformed JSON, is only logged. The form stays open and the
                // page gets no reply.
                LogHelper.Log(Res.Setting.Exception + e.ToString());
            }


        }

        /// <summary>
        /// 微信公众平台获取模板列表
        /// </summary>
        /// <param name="callback"></param>
        /// <param name="json"></param>
        public void wechatGetTemplate(string callback, string json)
        {
            // The network call runs on a pool thread, so this method returns at once. The page
            // learns the outcome only through the later script call.
            Task.Run(() =>
            {
                try
                {
                    string url = Config.ServerURL + Res.Url.weixin_getTemplate;
                    // The page's JSON is parsed into an object and posted as is, so its shape is
                    // whatever the page sent.
                    LandaTix.Code.Common.HttpResult result = HttpModule.HttpPost_WithAuth(url, JsonConvert.DeserializeObject(json));
                    bool success2 = false;
                    JObject jData = null;
                    // Success has two levels. success is the HTTP check, and success2 also needs
                    // an object body whose error code maps to success. For example, a 200 response
                    // with a non-success code still ends in the alert.
                    bool success = result.StatusCode == System.Net.HttpStatusCode.OK;
                    if (success)
                    {
                        jData = JsonConvert.DeserializeObject(result.Html) as JObject;
                        if (jData != null)
                        {
                            Code.Enums.EnumErrorCode errorCode = (Code.Enums.EnumErrorCode)CheckData.Check_Int(jData[Res.Define.Error_Code]);
                            success2 = errorCode == Code.Enums.EnumErrorCode.success;
                        }
                    }

                    parentForm.InvokeOnUiThreadIfRequired(new Action(() =>
                    {
                        if (success2)
                        {
                            // The script is built by concatenation: callback name, a fixed
                            // fragment, the compact JSON of the result data, then a closing
                            // fragment. So callback must name a function the page defines.
                            parentForm.ExecuteJavascript(callback + Res.Define.javascript_function_wechat + JsonConvert.SerializeObject(jData[Res.Define.Result_Data], Formatting.None) + Res.Define.javascript_function_end);
                        }
                        else
                        {
                            // A non-OK status, a body that is not an object and a non-success
                            // error code all land here. The page gets a generic alert instead of
                            // its callback.
                            parentForm.ExecuteJavascript(Res.Define.javascript_alert_begin + Res.Setting.String1 + Res.Define.javascript_alert_end);
                        }
                    }));
                }
                catch (Exception e)
                {
                    // Exceptions thrown inside the task, including in the HTTP call or parsing,
                    // are logged here. The page then receives neither callback nor alert.
                    LogHelper.Log(Res.Setting.Exception + e.ToString());
                }
            });
        }

        /// <summary>
        /// 微信公众平台添加模板
        /// </summary>
        /// <param name="callback"></param>
        /// <param name="json"></param>
        public void wechatAddTemplate(string callback, string json)
        {
            // Same flow as wechatGetTemplate, but against the add endpoint. On failure it shows
            // String52 instead of String1.
            Task.Run(() =>
            {
                try
                {
                    string url = Config.ServerURL + Res.Url.weixin_addTemplate;
                    LandaTix.Code.Common.HttpResult result = HttpModule.HttpPost_WithAuth(url, JsonConvert.DeserializeObject(json));
                    bool success2 = false;
                    JObject jData = null;
                    bool success = result.StatusCode == System.Net.HttpStatusCode.OK;
                    if (success)
                    {
                        jData = JsonConvert.DeserializeObject(result.Html) as JObject;
                        if (jData != null)
                        {
                            Code.Enums.EnumErrorCode errorCode = (Code.Enums.EnumErrorCode)CheckData.Check_Int(jData[Res.Define.Error_Code]);
                            success2 = errorCode == Code.Enums.EnumErrorCode.success;
                        }
                    }

                    parentForm.InvokeOnUiThreadIfRequired(new Action(() =>
                    {
                        if (success2)
                        {
                            // jData cannot be null here, because success2 is only set true after
                            // the null check.
                            parentForm.ExecuteJavascript(callback + Res.Define.javascript_function_wechat + JsonConvert.SerializeObject(jData[Res.Define.Result_Data], Formatting.None) + Res.Define.javascript_function_end);
                        }
                        else
                        {
                            parentForm.ExecuteJavascript(Res.Define.javascript_alert_begin + Res.Setting.String52 + Res.Define.javascript_alert_end);
                        }
                    }));
                }
                catch (Exception e)
                {
                    LogHelper.Log(Res.Setting.Exception + e.ToString());
                }
            });
        }

        /// <summary>
        /// 微信公众平台删除模板
        /// </summary>
        /// <param name="callback"></param>
        /// <param name="json"></param>
        public void wechatDelTemplate(string callback, string json)
        {
            // Same flow as the add method, but against the delete endpoint, and it shares the
            // String52 failure alert.
            Task.Run(() =>
            {
                try
                {
                    string url = Config.ServerURL + Res.Url.weixin_delTemplate;
                    LandaTix.Code.Common.HttpResult result = HttpModule.HttpPost_WithAuth(url, JsonConvert.DeserializeObject(json));
                    bool success2 = false;
                    JObject jData = null;
                    bool success = result.StatusCode == System.Net.HttpStatusCode.OK;
                    if (success)
                    {
                        jData = JsonConvert.DeserializeObject(result.Html) as JObject;
                        if (jData != null)
                        {
                            Code.Enums.EnumErrorCode errorCode = (Code.Enums.EnumErrorCode)CheckData.Check_Int(jData[Res.Define.Error_Code]);
                            success2 = errorCode == Code.Enums.EnumErrorCode.success;
                        }
                    }

                    parentForm.InvokeOnUiThreadIfRequired(new Action(() =>
                    {
                        if (success2)
                        {
                            // On success the callback receives the server's result data for the
                            // delete.
                            parentForm.ExecuteJavascript(callback + Res.Define.javascript_function_wechat + JsonConvert.SerializeObject(jData[Res.Define.Result_Data], Formatting.None) + Res.Define.javascript_function_end);
                        }
                        else
                        {
                            parentForm.ExecuteJavascript(Res.Define.javascript_alert_begin + Res.Setting.String52 + Res.Define.javascript_alert_end);
                        }
                    }));
                }
                catch (Exception e)
                {
                    LogHelper.Log(Res.Setting.Exception + e.ToString());
                }
            });
        }
    }
}
