/*
 * Fetches configuration from the server on a background thread and hands the result to page
 * JavaScript. Each method posts to an endpoint under Config.ServerURL through
 * HttpModule.HttpPost_WithAuth and parses the body as a JSON object. It reads that object's "code"
 * field as an EnumErrorCode and then switches back to the UI thread through parentForm to run a
 * script. On success the "data" field is serialized and passed to a JS function; otherwise
 * showMessage displays a Setting string. If an exception is thrown before that point, it is only
 * logged, so the page gets no call at all.
 */
using CefSharp;
using CefSharp.WinForms.Internals;
using LandaTix.Code.Common;
using LandaTix.Code.Enums;
using LandaTix.Forms;
using LandaTix.Res;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Net;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace LandaTix.Code.JSObjects.Settings
{
    public partial class JSSettings
    {
        /// <summary>
        /// 获取应用配置
        /// </summary>
        /// <param name="callback">回掉函数，带参数：[content]</param>
        public void GetAppConfigAsync(string callback)
        {
            // Runs the request off the calling thread so this method returns at once; the page
            // learns the outcome only through the script run later.
            Task.Run(() =>
            {
                try//外围再包一个 try，否则在js里面可能不生效
                {
                    string url = Config.ServerURL + "/api/getappconfig";
                    // The app config request sends no body parameters.
                    HttpResult content = HttpModule.HttpPost_WithAuth(url, null);
                    bool success = false;
                    JObject jData = null;
                    // A non-200 status, a body that is not a JSON object, or a code other than
                    // success all leave success false and lead to the generic message.
                    if (content.StatusCode == System.Net.HttpStatusCode.OK)
                    {
                        jData = JsonConvert.DeserializeObject(content.Html) as JObject;
                        if (jData != null)
                        {
                            EnumErrorCode code = (EnumErrorCode)CheckData.Check_Int(jData["code"]);
                            if (code == EnumErrorCode.success)
                            {
                                success = true;
                            }
                        }
                    }
                    // ExecuteJavascript is called on the UI thread; jData is read only in the
                    // success branch, where it is known to be non-null.
                    parentForm.InvokeOnUiThreadIfRequired(() =>
                    {
                        // The callback is spliced in as a bare function name, e.g. callback
                        // "onConfig" with data {"a":1} runs onConfig({"a":1}).
                        if (success)
                        {
                            //回调函数不要加双引号，传入的就是完整的函数名字：func(p1, p2, ...)
                            parentForm.ExecuteJavascript("" + callback + "(" + JsonConvert.SerializeObject(jData["data"], Formatting.None) + ")");
                        }
                        else
                        {
                            // The message text is placed inside single quotes as a JS string
                            // literal.
                            parentForm.ExecuteJavascript("showMessage('" + Setting.String1 + "')");
                        }
                    });
                }
                catch (Exception ex)
                {
                    // Failures are only logged, so the page is not told that the request failed.
                    LogHelper.Log("执行 GetAppConfigAsync 出错：" + ex.ToString());
                }
            });
        }

        /// <summary>
        /// 获取用户的应用配置
        /// </summary>
        /// <param name="json">请求参数</param>
        public void GetUserAppConfigAsync(string json)
        {
            Task.Run(() =>
            {
                try//外围再包一个 try，否则在js里面可能不生效
                {
                    string url = Config.ServerURL + "/api/getuserappconfig";
                    // The incoming json string is deserialized and sent as the request body.
                    HttpResult content = HttpModule.HttpPost_WithAuth(url, JsonConvert.DeserializeObject(json));
                    JObject jData = null;
                    // Starts as error so that a non-200 status or an unparsable body falls through
                    // to the final else branch.
                    EnumErrorCode code = EnumErrorCode.error;
                    if (content.StatusCode == HttpStatusCode.OK)
                    {
                        jData = JsonConvert.DeserializeObject(content.Html) as JObject;
                        if (jData != null)
                        {
                            code = (EnumErrorCode)CheckData.Check_Int(jData["code"]);
                        }
                    }

                    parentForm.InvokeOnUiThreadIfRequired(() =>
                    {
                        // Each recognised error code maps to its own Setting message; any other
                        // code, including the initial error value, gets String52.
                        if (code == EnumErrorCode.success)
                        {
                            // Unlike GetAppConfigAsync, the JS function that receives the data is
                            // fixed as setUserAppConfig.
                            parentForm.ExecuteJavascript("setUserAppConfig(" + JsonConvert.SerializeObject(jData["data"], Formatting.None) + ")");
                        }
                        else if (code == EnumErrorCode.account_expired)//账号到期
                        {
                            parentForm.ExecuteJavascript("showMessage('" + Setting.String57 + "')");
                        }
                        else if (code == EnumErrorCode.appidandsecret_error)//秘钥文件被篡改了
                        {
                            parentForm.ExecuteJavascript("showMessage('" + Setting.String71 + "')");
                        }
                        else if (code == EnumErrorCode.appid_error)//修改过appid的配置文件
                        {
                            parentForm.ExecuteJavascript("showMessage('" + Setting.String72 + "')");
                        }
                        else
                        {//请求出错了，没有返回错误的
                            parentForm.ExecuteJavascript("showMessage('" + Setting.String52 + "')");
                        }
                    });
                }
                catch (Exception ex)
                {
                    // As above, failures are only logged and the page is not notified.
                    LogHelper.Log("执行 GetUserAppConfigAsync 出错：" + ex.ToString());
                }
            });
        }
    }
}
