/*
 * Exposes account operations to page JavaScript: fetching a user's info, changing the password,
 * requesting password recovery by email, changing the security question and uploading an image.
 * GetMyInfo runs on the caller's thread and returns the parsed server reply. The other four start
 * a background task, post to the server through HttpModule, and report back by running a script
 * through parentForm. That script either calls the callback name the page supplied or shows an
 * alert. The password and security-question changes count as successful only when the status is OK
 * and err_code equals success.
 */
#define compile

#region using

using System;
using System.Management;
using System.Net;
using LandaTix.Code.Common;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using CefSharp.WinForms.Internals;
using LandaTix.Code.Enums;
using System.Threading.Tasks;
using System.Net.Http;
#endregion using


namespace LandaTix.Code.JSObjects.Settings
{
    /// <summary>
    /// Settings 相关的 JS 方法。
    /// </summary>
    public partial class JSSettings
    {
        /// <summary>
        /// Posts the userid with authentication to the user-info endpoint and returns the whole
        /// parsed reply only for an OK status; any other status, or any exception, yields null.
        /// </summary>
        public JObject GetMyInfo(string userid)
        {
            string url = Config.ServerURL + "/team_onlinestate/getuserinfo";
            JObject jParams = new JObject();

            try
            {
                jParams.Add("userid", userid);
                HttpResult result = HttpModule.HttpPost_WithAuth(url, jParams.ToString());

                // Parsing happens before the status check, so an error reply whose body is not
                // JSON throws into the catch, which logs it before returning null.
                JObject jResults = JObject.Parse(result.Html) as JObject;
                if (result.StatusCode != HttpStatusCode.OK)
                {
                    return null;
                }

                return jResults;
            }
            catch (Exception e)
            {
                LogHelper.Log("JSSettings GetMyInfo Fail 【" + e.ToString() + "】");
            }

            return null;
        }


        /// <summary>
        /// 修改账户密码
        /// </summary>
        /// <param name="json"></param>
        /// <param name="callback"></param>
        public void FixPassWord(string json, string callback)
        {
            // The request runs on a task so the caller returns at once; the page learns the
            // outcome only through the script run at the end.
            Task.Factory.StartNew(() =>
            {
                string url = Config.ServerURL + "/SUser/ChgPass";

                try
                {
                    // The json text is deserialized before posting, so malformed input throws into
                    // the catch and is only logged, with neither callback nor alert reaching the
                    // page.
                    HttpResult result = HttpModule.HttpPost_WithAuth(url, JsonConvert.DeserializeObject(json));
                    bool success = false;
                    JObject jData = null;

                    if (result.StatusCode == HttpStatusCode.OK)
                    {
                        jData = JsonConvert.DeserializeObject(result.Html) as JObject;
                        if (jData != null)
                        {
                            // Check_Int turns err_code into an int, which is cast to
                            // EnumErrorCode; only the success value sets the flag, so a missing or
                            // other code leaves it false.
                            EnumErrorCode errCode = (EnumErrorCode)CheckData.Check_Int(jData["err_code"]);
                            if (errCode == EnumErrorCode.success)
                            {
                                success = true;
                            }
                        }
                    }

                    // Script execution is moved onto the UI thread. On success the callback
                    // receives the reply's "data" serialized compactly: callback "done" with data
                    // {"a":1} runs done({"a":1}).
                    parentForm.InvokeOnUiThreadIfRequired(() =>
                    {
                        if (success)
                        {
                            parentForm.ExecuteJavascript(callback + "(" + JsonConvert.SerializeObject(jData["data"], Formatting.None) + ")");
                        }
                        else
                        {
                            // Any non-success outcome, including a non-OK status, shows an alert
                            // with a resource string instead of calling the callback.
                            parentForm.ExecuteJavascript("alert('" + Res.Setting.String52 + "')");
                        }
                    });
                }
                catch (Exception e)
                {
                    LogHelper.Log("JSResources Test Fail 【" + e.ToString());
                }
            });
        }

        /// <summary>
        /// 找回账户密码
        /// </summary>
        /// <param name="email"></param>
        /// <param name="callback"></param>
        public void Findpassword(string email, string callback)
        {
            Task.Factory.StartNew(() =>
            {
                // The email is appended to the path as given and the posted body is empty.
                string url = Config.ServerURL + "/SUser/findpassword/" + email;
                JObject param = new JObject();

                try
                {

                    HttpResult result = HttpModule.HttpPost_WithAuth(url, "");
                    // Deserializing before the status check means a non-JSON body throws into the
                    // catch, which still sends the same failure callback as a rejected reply.
                    param = JsonConvert.DeserializeObject(result.Html) as JObject;

                    // Only an OK reply whose err_code is success counts as success.
                    if (param != null && result.StatusCode == HttpStatusCode.OK
                        && (EnumErrorCode)CheckData.Check_Int(param["err_code"]) == EnumErrorCode.success)
                    {
                        // Scripts here are run straight from the worker task rather than through
                        // InvokeOnUiThreadIfRequired.
                        parentForm.ExecuteJavascript(callback + "({\"success\":true})");
                    }
                    else
                    {
                        // Failure goes to the callback rather than an alert, with err_code -4 and
                        // a resource message, so callback "cb" runs
                        // cb({"err_code":-4,"err_msg":...}).
                        parentForm.ExecuteJavascript(string.Format("{0}({{\"err_code\":{1},\"err_msg\":\"{2}\"}})", callback, -4, Res.Setting.String48));
                    }
                }
                catch (Exception e)
                {
                    parentForm.ExecuteJavascript(string.Format("{0}({{\"err_code\":{1},\"err_msg\":\"{2}\"}})", callback, -4, Res.Setting.String48));
                    LogHelper.Log("JSResources Test Fail 【" + e.ToString() + "】");
                }
            });
        }

        /// <summary>
        /// 修改密保问题
        /// </summary>
        /// <param name="json"></param>
        /// <param name="callback"></param>
        public void FixSecQ(string json, string callback)
        {
            // Follows the same flow as FixPassWord against the security-question endpoint; only
            // the alert text resource used on failure differs.
            Task.Factory.StartNew(() =>
            {
                string url = Config.ServerURL + "/SUser/RegSecq";

                try
                {
                    HttpResult result = HttpModule.HttpPost_WithAuth(url, JsonConvert.DeserializeObject(json));
                    bool success = false;
                    JObject jData = null;

                    if (result.StatusCode == HttpStatusCode.OK)
                    {
                        jData = JsonConvert.DeserializeObject(result.Html) as JObject;
                        if (jData != null)
                        {
                            EnumErrorCode errCode = (EnumErrorCode)CheckData.Check_Int(jData["err_code"]);
                            if (errCode == EnumErrorCode.success)
                            {
                                success = true;
                            }
                        }
                    }

                    parentForm.InvokeOnUiThreadIfRequired(() =>
                    {
                        if (success)
                        {
                            parentForm.ExecuteJavascript(callback + "(" + JsonConvert.SerializeObject(jData["data"], Formatting.None) + ")");
                        }
                        else
                        {
                            parentForm.ExecuteJavascript("alert('" + Res.Setting.String48 + "')");
                        }
                    });
                }
                catch (Exception e)
                {
                    LogHelper.Log("JSResources Test Fail 【" + e.ToString());
                }
            });
        }


        public void GetAmtImg(string json, string callback)
        {
            Task.Factory.StartNew(() =>
            {
                string url = Config.ServerURL + "/file/uploadForwebUploader";
                // HttpUploadAmtImg does the upload with the json argument; a null result is
                // handled like a non-OK reply and leaves the file list empty.
                HttpResult result = HttpModule.HttpUploadAmtImg(url, json);

                JArray jData = new JArray();
                if (result != null && result.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    JObject jResults = JObject.Parse(result.Html);
                    // The "success" value is compared as text, so a reply of 1 or "1" both match;
                    // each of the five fields is then copied as a string into a single file entry.
                    if ((jResults["success"] as JValue).Value.ToString() == "1")
                    {
                        JObject jImgObj = new JObject();
                        jImgObj["name"] = (jResults["name"] as JValue).Value.ToString();
                        jImgObj["filename"] = (jResults["filename"] as JValue).Value.ToString();
                        jImgObj["size"] = (jResults["size"] as JValue).Value.ToString();
                        jImgObj["type"] = (jResults["type"] as JValue).Value.ToString();
                        jImgObj["url"] = (jResults["url"] as JValue).Value.ToString();
                        jData.Add(jImgObj);
                    }
                }

                // The success flag is set only when the server reported success and a file was
                // added, so an OK reply whose "success" is not "1" yields
                // cb({"success":false,"fileList":[]}) for callback "cb".
                parentForm.ExecuteJavascript(string.Format("{0}({{\"success\":{1},\"fileList\":{2}}})", callback, jData.Count > 0 ? "true" : "false", jData.ToString()));
            });
        }
    }
}
