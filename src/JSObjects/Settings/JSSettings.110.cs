using CefSharp;
using CefSharp.WinForms;
using CefSharp.WinForms.Internals;
using LandaTix.Code.Common;
using LandaTix.Code.Enums;
using LandaTix.Forms;
using MiChatClient.Properties;
using LandaTix.Res;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Net;
using System.Threading.Tasks;
using System.Web;

namespace LandaTix.Code.JSObjects.Settings {
    public partial class JSSettings {
        /// <summary>
        /// 获取设置
        /// </summary>
        /// <param name="json"></param>
        /// <param name="callback"></param>
        public void GetSettings(string json, string callback)
        {
            // The request runs on a thread-pool task, so this method returns before the server
            // answers and the page learns the outcome only through the script call below.
            Task.Factory.StartNew(() =>
            {
                try
                {
                    // Success requires three things: an OK status, a body that parses to a JSON
                    // object, and an error code equal to success. Anything else falls through to
                    // the fail branch.
                    bool success = false;
                    JObject jData = null;
                    string url = Config.ServerURL + Setting.String52;
                    //请求服务器
                    HttpResult result = HttpModule.HttpPost_WithAuth(url, JsonConvert.DeserializeObject(json));

                    if (result.StatusCode == HttpStatusCode.OK)
                    {
                        // The "as" cast gives null when the body is a JSON array or a scalar, so
                        // those replies count as failures.
                        jData = JsonConvert.DeserializeObject(result.Html) as JObject;
                        if (jData != null)
                        {
                            EnumErrorCode code = (EnumErrorCode)CheckData.Check_Int(jData[Setting.String53]);

                            if(code == EnumErrorCode.success)
                            {
                                success = true;
                            }
                        }
                    }

                    // Script execution touches the form, so it is marshalled onto the interface
                    // thread. It runs inline when the caller is already there.
                    parentForm.InvokeOnUiThreadIfRequired(new Action(() =>
                    {
                        if (success && jData != null)
                        {
                            // The whole server reply is handed to the page, serialized on one
                            // line.
                            parentForm.ExecuteJavascript(callback + ".success(" + JsonConvert.SerializeObject(jData, Formatting.None) + ")");
                        }
                        else
                        {
                            parentForm.ExecuteJavascript(".fail(" + Setting.String1 + ")");
                        }
                    }));
                }
                catch (System.Exception ex)
                {
                    // An exception, including a bad JSON argument, is only logged, and the page
                    // receives no callback at all.
                    LogHelper.Log(Setting.String54 + ex.ToString());
                }
            });
        }

        /// <summary>
        /// 保存设置
        /// </summary>
        /// <param name="json"></param>
        /// <param name="callback"></param>
        public void SaveSettings(string json, string callback)
        {
            Task.Factory.StartNew(() =>
            {
                try
                {
                    bool success = false;
                    JObject jData = null;
                    string url = Config.ServerURL + Setting.String55;
                    //请求服务器
                    HttpResult result = HttpModule.HttpPost_WithAuth(url, JsonConvert.DeserializeObject(json));

                    if (result.StatusCode == HttpStatusCode.OK)
                    {
                        jData = JsonConvert.DeserializeObject(result.Html) as JObject;
                        if (jData != null)
                        {
                            EnumErrorCode code = (EnumErrorCode)CheckData.Check_Int(jData[Setting.String53]);

                            if(code == EnumErrorCode.success)
                            {
                                success = true;
                            }
                        }
                    }

                    parentForm.InvokeOnUiThreadIfRequired(new Action(() =>
                    {
                        if (success && jData != null)
                        {
                            parentForm.ExecuteJavascript(callback + ".success(" + JsonConvert.SerializeObject(jData, Formatting.None) + ")");
                        }
                        else
                        {
                            parentForm.ExecuteJavascript(".fail(" + Setting.String1 + ")");
                        }
                    }));
                }
                catch (System.Exception ex)
                {
                    LogHelper.Log(Setting.String56 + ex.ToString());
                }
            });
        }

        /// <summary>
        /// 设置代理服务器
        /// </summary>
        /// <param name="param"></param>
        /// <param name="jscb"></param>
        public void SetAgentServer(string param, CefSharp.IJavascriptCallback jscb)
        {

            Task.Factory.StartNew(() =>
            {
                try
                {
                    string url = Config.ServerURL + Setting.String57;
                    //请求服务器
                    HttpResult result = HttpModule.HttpPost_WithAuth(url, JsonConvert.DeserializeObject(param));
                    // The code starts as error so that a non-OK status or an unparsable body shows
                    // the alert instead of calling the script back.
                    EnumErrorCode code = EnumErrorCode.error;
                    JObject jData = null;
                    if (result.StatusCode == HttpStatusCode.OK)
                    {
                        jData = JsonConvert.DeserializeObject(result.Html) as JObject;
                    }

                    if (jData != null)
                    {
                        code = (EnumErrorCode)CheckData.Check_Int(jData[Setting.String53]);
                    }
                  

                    parentForm.InvokeOnUiThreadIfRequired(new Action(() =>
                    {
                        if (code == EnumErrorCode.success)
                        {
                           // The script callback gets no arguments. It is called only on success.
                           jscb.ExecuteAsync();
                        }
                        else
                        {
                            // The failing code is passed as the format argument of the alert text.
                            AlertBox.ExecuteAsync("", string.Format(Setting.String1 + Language.String5 + Setting.String1, code));
                        }
                    }));
                }
                catch (System.Exception ex)
                {
                    LogHelper.Log(Setting.String59 + ex.ToString());
                }
            });
        }
    }
}
