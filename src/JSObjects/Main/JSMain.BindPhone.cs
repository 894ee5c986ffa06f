/*
 * Binds a phone number to the account and checks whether a phone is already registered, both by
 * posting to the server and reading its errorCode. BandPhone runs on a worker task and answers
 * only on success, by running a named JavaScript function on the parent form's UI thread.
 * BandPhoneAsync answers an IJavascriptCallback on every path with {"success":0|1,...}.
 * CheckPhoneExist posts synchronously and answers on the UI thread.
 */
using System;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using LandaTix.Code.Common;
using System.Net;
using LandaTix.Code.Enums;
using Newtonsoft.Json.Serialization;
using CefSharp.WinForms;
using CefSharp.WinForms.Internals;
using CefSharp;
using System.Windows.Forms;

namespace LandaTix.Code.JSObjects.Main
{
    /// <summary>
    /// 主页面JS接口
    /// </summary>
    public partial class JSMain
    {
        /// <summary>
        /// 绑定手机号
        /// </summary>
        /// <param name="json">{"code":"验证码","phone":"手机号"}</param>
        /// <param name="callback"></param>
        public void BandPhone(string json, string callback)
        {
            // Task.Run makes the method return immediately. The post and the parsing happen on a
            // thread-pool thread.
            Task.Run(() =>
            {
                try
                {
                    bool success = false;
                    JObject jData = null;
                    JObject jsonObj = JsonConvert.DeserializeObject<JObject>(json);
                    // Input that parses to null ends the task with no call back into the page.
                    if (jsonObj == null)
                    {
                        return;
                    }
                    string jsonUrl = Config.ServerURL + "/BandPhone";
                    HttpResult result = HttpModule.HttpPost_WithAuth(jsonUrl, JsonConvert.DeserializeObject(json));
                    if (result.StatusCode == HttpStatusCode.OK)
                    {
                        jData = JsonConvert.DeserializeObject(result.Html) as JObject;
                        if (jData != null)
                        {
                            // The errorCode value goes through CheckData.Check_Int before the
                            // cast. Only EnumErrorCode.success counts as bound.
                            EnumErrorCode errorCode = (EnumErrorCode)CheckData.Check_Int(jData["errorCode"]);
                            if (errorCode == EnumErrorCode.success)
                            {
                                success = true;
                            }
                        }
                    }

                    // The page script has to run through the form's UI thread. On failure nothing
                    // is executed, so the page never hears about it.
                    this.parentForm.InvokeOnUiThreadIfRequired(() =>
                    {
                        if (success)
                        {
                            // The callback string is used as a JavaScript function name: "onBound"
                            // with data {"phone":"1"} runs onBound({"phone":"1"}).
                            this.parentForm.ExecuteJavascript(callback + "(" + JsonConvert.SerializeObject(jData["data"], Formatting.None) + ")");
                        }
                    });
                }
                catch (Exception ex)
                {
                    LogHelper.Log("测试;" + ex.ToString());
                }
            });
        }

        /// <summary>
        /// 绑定手机号
        /// </summary>
        /// <param name="json">{"code":"验证码","phone":"手机号"}</param>
        /// <param name="callback"></param>
        public async Task BandPhoneAsync(string json, IJavascriptCallback callback)
        {
            // info and jData are declared outside the try so the finally block can still build the
            // answer after an early return or an exception.
            bool info = false;
            JObject jData = null;

            try
            {
                JObject jsonObj = JsonConvert.DeserializeObject<JObject>(json);
                if (jsonObj != null)
                {
                    string jsonUrl = Config.ServerURL + "/BandPhone";
                    HttpResult result = HttpModule.HttpPost_WithAuth(jsonUrl, JsonConvert.DeserializeObject(json));
                    if (result.StatusCode == HttpStatusCode.OK)
                    {
                        jData = JsonConvert.DeserializeObject(result.Html) as JObject;
                        if (jData != null)
                        {
                            EnumErrorCode errorCode = (EnumErrorCode)CheckData.Check_Int(jData["errorCode"]);
                            if (errorCode == EnumErrorCode.success)
                            {
                                info = true;
                            }
                        }
                    }

                }
                else
                {
                    // Returning inside try still runs finally, so null input is answered with
                    // {"success":0}.
                    return;
                }
            }
            catch (Exception ex)
            {
                LogHelper.Log("测试;" + ex.ToString());
            }
            finally
            {
                JObject dyna = new JObject();
                if (info)
                {
                    dyna["success"] = 1;
                    // phone and password are copied from the reply's data object only when
                    // errorCode was success.
                    dyna["phone"] = jData["data"]["phone"];
                    dyna["password"] = jData["data"]["password"];
                }
                else
                {
                    dyna["success"] = 0;
                }

                // This is awaited, so the method's Task completes only after the page's callback
                // has run.
                await callback.ExecuteAsync(JsonConvert.SerializeObject(dyna, Formatting.None));
            }
        }

        /// <summary>
        /// 检查手机号是否存在
        /// </summary>
        /// <param name="param">{"phone":"手机号"}</param>
        /// <param name="callback"></param>
        public void CheckPhoneExist(string param, IJavascriptCallback callback)
        {
            try
            {
                string jsonUrl = Config.ServerURL + "/CheckPhoneExist";
                // JObject.Parse throws on text that is not a JSON object. Both the request parse
                // and the reply parse end in the catch, and then the page gets no answer.
                HttpResult result = HttpModule.HttpPost_WithAuth(jsonUrl, JObject.Parse(param));
                JObject jData = null;
                EnumErrorCode code = EnumErrorCode.error;
                if (result.StatusCode == HttpStatusCode.OK)
                {
                    jData = JObject.Parse(result.Html);
                    if (jData != null)
                    {
                        code = (EnumErrorCode)CheckData.Check_Int(jData["errorCode"]);
                    }
                }

                // jData stays null unless the status was OK, so a failed request never reaches the
                // callback.
                this.parentForm.InvokeOnUiThreadIfRequired(() =>
                {
                    if (jData != null)
                    {
                        JToken phoneToken = jData["phone"];
                        string phone = phoneToken == null ? string.Empty : phoneToken.ToString();
                        // The callback receives two arguments: the reply's top-level "phone" value
                        // (empty when absent) and the whole reply as compact JSON.
                        callback.ExecuteAsync(phone, jData.ToString(Formatting.None));
                    }
                });
            }
            catch (Exception ex)
            {
                LogHelper.Log("测试;" + ex.ToString());
            }
        }
    }
}
