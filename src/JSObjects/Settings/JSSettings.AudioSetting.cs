/*
 * Connects page script to the user-settings server and to the app's audio settings. The two server
 * calls post the caller's JSON to an authenticated endpoint on a worker task and read the
 * response's code field. Then, on the UI thread, they either return the response's data field
 * through the script callback or run the settings form's load-error function. The audio path makes
 * no request: it splits its JSON into a method name and data and raises a change event on the
 * caller's thread. Exceptions are logged and not rethrown.
 */
namespace LandaTix.Code.JSObjects.Settings
{
    using CefSharp;
    using CefSharp.WinForms.Internals;
    using LandaTix.Code;
    using LandaTix.Code.Common;
    using LandaTix.Code.Enums;
    using LandaTix.Code.Events;
    using LandaTix.Code.JSObjects.Settings.DataModels;
    using LandaTix.Res;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using System;
    using System.Net;
    using System.Threading.Tasks;

    public partial class JSSettings
    {
        public void GetUserSetting(string param, IJavascriptCallback jscb)
        {
            // The blocking HTTP post runs on a worker task, so the method returns before the
            // request finishes. Script gets the result only through jscb or the error function.
            Task.Run(delegate
            {
                try
                {
                    string url = Config.ServerURL + ApiList.UserSetting_Get;
                    HttpResult httpResult = HttpModule.HttpPost_WithAuth(url, JsonConvert.DeserializeObject(param));
                    // Starts as error so that a non-OK status, a body that is not a JSON object,
                    // or a missing code all fall through to the error branch.
                    EnumErrorCode code = EnumErrorCode.error;
                    JObject jData = null;
                    bool flag = httpResult.StatusCode == HttpStatusCode.OK;
                    if (flag)
                    {
                        jData = JsonConvert.DeserializeObject(httpResult.Html) as JObject;
                        if (jData != null)
                        {
                            // Check_Int turns the code token into an int, which is then cast to
                            // the enum. Only the success value delivers data.
                            code = (EnumErrorCode) CheckData.Check_Int(jData[AppEvents.EventParam_Code]);
                        }
                    }
                    // The callback and the page script are run on the UI thread. The captured code
                    // and jData are read here, after the request has finished.
                    parentForm.InvokeOnUiThreadIfRequired(delegate
                    {
                        bool success = code == EnumErrorCode.success;
                        if (success)
                        {
                            // Sends the data field back as a JSON string, so the script side must
                            // parse it.
                            jscb.ExecuteAsync(new object[] { jData[AppEvents.EventParam_Data].ToString() });
                        }
                        else
                        {
                            // Builds a call of the form Name(number,"message") with a fixed
                            // number. Serializing the message quotes and escapes it for script.
                            parentForm.ExecuteJavascript(Setting.GetSettingFormLoadError_Function + "(" + 0x66 + "," + JsonConvert.SerializeObject(Setting.String1) + ")");
                        }
                    });
                }
                catch (Exception exception)
                {
                    LogHelper.Log(Setting.Exception + exception.ToString());
                }
            });
        }

        public void SaveUserSetting(string param, IJavascriptCallback jscb)
        {
            Task.Run(delegate
            {
                try
                {
                    string url = Config.ServerURL + ApiList.UserSetting_Set;
                    // Follows the same flow as GetUserSetting against the save endpoint. On
                    // failure it calls the same error function with the same arguments.
                    HttpResult httpResult = HttpModule.HttpPost_WithAuth(url, JsonConvert.DeserializeObject(param));
                    EnumErrorCode code = EnumErrorCode.error;
                    JObject jData = null;
                    bool flag = httpResult.StatusCode == HttpStatusCode.OK;
                    if (flag)
                    {
                        jData = JsonConvert.DeserializeObject(httpResult.Html) as JObject;
                        if (jData != null)
                        {
                            code = (EnumErrorCode) CheckData.Check_Int(jData[AppEvents.EventParam_Code]);
                        }
                    }
                    parentForm.InvokeOnUiThreadIfRequired(delegate
                    {
                        bool success = code == EnumErrorCode.success;
                        if (success)
                        {
                            jscb.ExecuteAsync(new object[] { jData[AppEvents.EventParam_Data].ToString() });
                        }
                        else
                        {
                            parentForm.ExecuteJavascript(Setting.GetSettingFormLoadError_Function + "(" + 0x66 + "," + JsonConvert.SerializeObject(Setting.String1) + ")");
                        }
                    });
                }
                catch (Exception exception)
                {
                    LogHelper.Log(Setting.Exception + exception.ToString());
                }
            });
        }

        public void SaveSystemAudioSetting(string param, IJavascriptCallback jscb)
        {
            try
            {
                JObject obj2 = JsonConvert.DeserializeObject(param) as JObject;
                // Yields null if Method is absent. If param is not a JSON object, obj2 is null and
                // the indexer throws, which the catch below logs.
                string method = (string) obj2["Method"];
                SaveSystemAudioSettingData data = new SaveSystemAudioSettingData {
                    Method = method,
                    Param = obj2[AppEvents.EventParam_Data]
                };
                // jscb is never invoked here, so script receives no reply.
                EventsProvider.SystemAudioSettingChange(data);
            }
            catch (Exception exception)
            {
                LogHelper.Log(Setting.Exception + exception.ToString());
            }
        }
    }
}
