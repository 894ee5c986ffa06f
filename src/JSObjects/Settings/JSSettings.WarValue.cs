/*
 * Posts the JSON settings payload from the page to the server with authentication on a background
 * task, then reads the numeric code from the reply. On the UI thread it runs the JavaScript
 * callback on success, and otherwise shows an alert with a resource string.
 */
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
        /// 设置公战争终局和战争结束后离岗
        /// </summary>
        /// <param name="param"></param>
        /// <param name="callback"></param>
        public void SetWarValue(string param, IJavascriptCallback callback)
        {
            // The method returns before the request finishes, so the blocking post stays off the
            // caller's thread.
            Task.Run(() =>
            {
                try
                {
                    string url = Config.ServerURL + ChatServerMethed.api_ps_setwarvalue;
                    var result = HttpModule.HttpPost_WithAuth(url, JObject.Parse(param));
                    // Starts as error, so a non-OK status or a missing code ends in the alert
                    // branch.
                    var code = EnumErrorCode.error;
                    JObject resultJson = null;
                    var ok = result.StatusCode == HttpStatusCode.OK;
                    if (ok)
                    {
                        // Invalid JSON here, or in param above, throws and is only logged, with
                        // neither callback nor alert.
                        resultJson = JObject.Parse(result.Html);
                        if (resultJson != null)
                        {
                            code = (EnumErrorCode)CheckData.Check_Int(resultJson["code"]);
                        }
                    }
                    // Both the callback and the alert are marshalled to the form's UI thread.
                    parentForm.InvokeOnUiThreadIfRequired(() =>
                    {
                        if (code == EnumErrorCode.success)
                        {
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
