using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Net;
using System.Threading.Tasks;
using CefSharp;
using CefSharp.WinForms;
using CefSharp.WinForms.Internals;
using LandaTix.Code.Common;
using LandaTix.Code.Enums;
using LandaTix.Forms;
using LandaTix.Res;
using HttpModule = LandaTix.Code.HttpModule;

namespace LandaTix.Code.JSObjects.Settings
{
    public partial class JSSettings
    {
        /// <summary>
        /// 修改密码
        /// </summary>
        /// <param name="json">请求参数</param>
        /// <param name="callback">回调函数名</param>
        public void ModifyPassword(string json, string callback)
        {
            Task.Run(() =>
            {
                try
                {
                    string url = Config.ServerURL + ChatServerMethed.api_v1_modifypassword;
                    var result = HttpModule.HttpPost_WithAuth(url, Newtonsoft.Json.JsonConvert.DeserializeObject(json));
                    var flag = false;
                    JObject resultJson = null;
                    var ok = result.StatusCode == HttpStatusCode.OK;
                    if (ok)
                    {
                        // A reply that is valid JSON but not an object becomes null through the
                        // cast and falls through to the alert.
                        resultJson = Newtonsoft.Json.JsonConvert.DeserializeObject(result.Html) as JObject;
                        if (resultJson != null)
                        {
                            var isSuccess = (EnumErrorCode)CheckData.Check_Int(resultJson["code"]) == EnumErrorCode.success;
                            if (isSuccess)
                            {
                                flag = true;
                            }
                        }
                    }
                    // Page calls must run on the UI thread, while this code runs on a pool thread.
                    parentForm.InvokeOnUiThreadIfRequired(() =>
                    {
                        if (flag)
                        {
                            // flag is true only when resultJson is non-null, so indexing it is
                            // safe here. The data is serialized as the call's argument: callback
                            // "done" with data {"a":1} runs done({"a":1}).
                            parentForm.ExecuteJavascript(callback + "(" + Newtonsoft.Json.JsonConvert.SerializeObject(resultJson["data"], Formatting.None) + ")");
                        }
                        else
                        {
                            parentForm.ExecuteJavascript("alert('" + Setting.String52 + "')");
                        }
                    });
                }
                catch (Exception exception)
                {
                    // Any exception, such as malformed input JSON, a failed request or an
                    // unparsable reply, is only logged, so the page gets neither the callback nor
                    // an alert.
                    LogHelper.Log("修改密码错误:" + exception.ToString());
                }
            });
        }
        
        /// <summary>
        /// 设置公战争终局和战争结束后离岗
        /// </summary>
        /// <param name="param"></param>
        /// <param name="callback"></param>
        public void SetWarValue(string param, IJavascriptCallback callback)
        {
            Task.Run(() =>
            {
                try
                {
                    string url = Config.ServerURL + ChatServerMethed.api_ps_setwarvalue;
                    var result = HttpModule.HttpPost_WithAuth(url, JObject.Parse(param));
                    // Starts as error so a non-200 status takes the alert branch.
                    var code = EnumErrorCode.error;
                    JObject resultJson = null;
                    var ok = result.StatusCode == HttpStatusCode.OK;
                    if (ok)
                    {
                        // JObject.Parse throws on a non-object reply, so that case goes to the
                        // catch with no alert.
                        resultJson = JObject.Parse(result.Html);
                        if (resultJson != null)
                        {
                            code = (EnumErrorCode)CheckData.Check_Int(resultJson["code"]);
                        }
                    }
                    parentForm.InvokeOnUiThreadIfRequired(() =>
                    {
                        if (code == EnumErrorCode.success)
                        {
                            // Called with no arguments; the reply's data is not passed back.
                            callback.ExecuteAsync();
                        }
                        else
                        {
                            parentForm.ExecuteJavascript("alert('" + Setting.String52 + "')");
                        }
                    });
                }
                catch (Exception ex)
                {
                    LogHelper.Log("SetWarvalueError:" + ex.ToString());
                }
            });
        }
    }
}
