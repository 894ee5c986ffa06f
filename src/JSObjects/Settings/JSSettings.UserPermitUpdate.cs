/*
 * Bridges two settings requests from the embedded page to the server. Each method returns at once
 * and does its work on a background task. A reply counts as success only when the HTTP status is
 * OK and the body is a JSON object whose code maps to success. The script that reports back is
 * then run on the form's UI thread. Exceptions on the task are logged and no script is run.
 */
using CefSharp.WinForms.Internals;
using LandaTix.Code.Common;
using LandaTix.Code.Enums;
using LandaTix.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Net;

namespace LandaTix.Code.JSObjects.Settings
{
    /// <summary>
    /// JS接口——系统设置
    /// </summary>
    public partial class JSSettings
    {
        /// <summary>
        /// 获取用户许可协议
        /// </summary>
        /// <param name="json"></param>
        /// <param name="callback"></param>
        public void Get_UserPermit(string json, string callback)
        {
            // A null callback means there is nowhere to report back to, so no request is sent at
            // all.
            if (callback == null)
                return;
            System.Threading.Tasks.Task.Run(() =>
            {
                try
                {
                    string url = Config.ServerURL + "/UserPermit";
                    // The page's json is posted as the request body; if it parses to something
                    // other than a JSON object the cast throws and the catch below logs it.
                    HttpResult response = HttpModule.HttpPost_WithAuth(url, (JObject)JsonConvert.DeserializeObject(json));
                    bool success = false;
                    JObject jData = null;
                    if (response.StatusCode == HttpStatusCode.OK)
                    {
                        jData = JsonConvert.DeserializeObject(response.Html) as JObject;
                        if (jData != null)
                        {
                            EnumErrorCode code = (EnumErrorCode)CheckData.Check_Int(jData["code"]);
                            if (code == EnumErrorCode.success)
                            {
                                success = true;
                            }
                        }
                    }
                    // The UI closure reads success and jData, so both are fully settled before
                    // this call is made.
                    parentForm.InvokeOnUiThreadIfRequired(() =>
                    {
                        if (success)
                        {
                            // Only the permit field of the reply reaches the callback, serialized
                            // without indentation after the callback text and a comma.
                            parentForm.ExecuteJavascript(callback + "," + JsonConvert.SerializeObject(jData["permit"], Formatting.None) + "");
                        }
                        else
                        {
                            // On any failure the callback is not used; a fixed resource string is
                            // run as script instead.
                            parentForm.ExecuteJavascript("" + LandaTix.Res.Setting.String52 + "");
                        }
                    });
                }
                catch (Exception ex)
                {
                    LogHelper.Log("JSSettings.Get_UserPermit方法异常：" + ex.ToString());
                }
            });
        }

        /// <summary>
        /// 回调查询系统升级
        /// </summary>
        /// <param name="json"></param>
        /// <param name="callback"></param>
        public void Get_SoftwareUpdate(string json, string callback)
        {
            if (callback == null)
                return;
            // Unlike Get_UserPermit, blank json is rejected here because appId, type and content
            // must all be read from it.
            if (string.IsNullOrWhiteSpace(json))
                return;
            System.Threading.Tasks.Task.Run(() =>
            {
                try
                {
                    JObject request = JsonConvert.DeserializeObject<JObject>(json);
                    if (request == null)
                        return;
                    JObject jParam = new JObject();
                    jParam[JsonKey.clientType] = 5;
                    // The sign is the lowercase MD5 of the account id followed directly by appId,
                    // so account 12 with appId abc hashes the text 12abc.
                    jParam[JsonKey.sign] = Encryption.EncryptWithMD5(Config.AccountID.ToString() + CheckData.Check_String(request[JsonKey.appId])).ToLower();
                    jParam[JsonKey.type] = CheckData.Check_Int(request[JsonKey.type]);
                    JObject jContent = new JObject();
                    jContent[JsonKey.operatorId] = Config.OperatorID;
                    jContent[JsonKey.appId] = CheckData.Check_String(request[JsonKey.appId]);
                    jContent[JsonKey.clientType] = 5;
                    jContent[JsonKey.content] = CheckData.Check_String(request[JsonKey.content]);
                    // The inner object is stored as a serialized JSON string in content, not as a
                    // nested object.
                    jParam[JsonKey.content] = JsonConvert.SerializeObject(jContent);
                    string url = Config.ServerURL + "/SoftwareUpdate";
                    HttpResult response = HttpModule.HttpPost_WithAuth(url, jParam);
                    bool success = false;
                    JObject jData = null;
                    if (response.StatusCode == HttpStatusCode.OK)
                    {
                        jData = JsonConvert.DeserializeObject(response.Html) as JObject;
                        if (jData != null)
                        {
                            EnumErrorCode code = (EnumErrorCode)CheckData.Check_Int(jData[JsonKey.code]);
                            if (code == EnumErrorCode.success)
                            {
                                success = true;
                            }
                        }
                    }
                    parentForm.InvokeOnUiThreadIfRequired(() =>
                    {
                        if (success)
                        {
                            // The whole reply object goes to the callback; on failure nothing is
                            // run, so the page receives no answer.
                            parentForm.ExecuteJavascript(callback + "," + JsonConvert.SerializeObject(jData, Formatting.None));
                        }
                    });
                }
                catch (Exception ex)
                {
                    LogHelper.Log("JSSettings.Get_SoftwareUpdate方法异常：" + ex.ToString());
                }
            });
        }
    }
}
