/*
 * Sends the user's signature, head picture and password changes from the settings page to the
 * server's multi-data endpoint and reports the outcome back to the page. Each method parses the
 * page's JSON into a JObject, reshapes it, posts it with the user's login and reads error_code
 * from a JSON object reply. UpdateUserSignature works on a background task and passes the reply's
 * data to the script callback. The other two block the calling thread and report only through
 * alerts marshalled with parentForm.Invoke. A thrown exception in any of them is only logged.
 */
using System;
using System.IO;
using System.Net;
using CefSharp;
using CefSharp.WinForms.Internals;
using LandaTix.Code.Common;
using LandaTix.Code.Enums;
using LandaTix.Forms;
using LandaTix.Res;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LandaTix.Code.JSObjects.Settings
{
    public partial class JSSettings
    {
        /// <summary>
        ///     更新用户个性签名
        /// </summary>
        /// <param name="param"></param>
        /// <param name="callback"></param>
        public async void UpdateUserSignature(string param, IJavascriptCallback callback)
        {
            // The page's call returns once the task is queued. The try/catch inside the task
            // handles every error, so the awaited task does not fault.
            await System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                try
                {
                    JObject jParam = JsonConvert.DeserializeObject<JObject>(param);
                    // Input that parses to JSON null posts nothing, and the page gets no reply.
                    if (jParam == null)
                    {
                        return;
                    }
                    string str_UserSignature = CheckData.Check_String(jParam["UserSignature"]);
                    string str_UserRemark = CheckData.Check_String(jParam["UserRemark"]);
                    int isTiming = CheckData.Check_Int(jParam["IsTiming"]);
                    // A positive IsTiming needs a non-empty signature and a TimingDate other than
                    // DateTime.MinValue. If either is missing, the call ends silently.
                    if (isTiming > 0)
                    {
                        DateTime timingDate = CheckData.Check_DateTime(jParam["TimingDate"]);
                        if (string.IsNullOrEmpty(str_UserSignature) || timingDate == DateTime.MinValue)
                        {
                            return;
                        }
                    }
                    else
                    {
                        // Without timing, TimingDate is dropped, so the posted object carries no
                        // date.
                        jParam.Remove("TimingDate");
                    }
                    string url = Config.ServerURL + "/SynMultiData";
                    // Apart from that removal, the object is posted exactly as the page sent it.
                    var result = HttpModule.HttpPost_WithAuth(url, jParam);
                    // code starts as error, so a non-200 status or a reply body that is not an
                    // object falls to the alert branch.
                    EnumErrorCode code = EnumErrorCode.error;
                    JObject jData = null;
                    if (result.StatusCode == HttpStatusCode.OK)
                    {
                        jData = JsonConvert.DeserializeObject(result.Html) as JObject;
                    }
                    if (jData != null)
                    {
                        code = (EnumErrorCode)CheckData.Check_Int(jData["error_code"]);
                    }
                    parentForm.InvokeOnUiThreadIfRequired(() =>
                    {
                        if (code == EnumErrorCode.success)
                        {
                            // jData is non-null here, because code can equal success only after it
                            // was read from jData. The data reaches the callback as a serialized
                            // JSON string.
                            callback.ExecuteAsync(JsonConvert.SerializeObject(jData["data"], Formatting.None));
                        }
                        else
                        {
                            ((FSettings)parentForm).ExecuteJavascript("alert('" + Setting.String52 + "')");
                        }
                    });
                }
                catch (Exception exp)
                {
                    LogHelper.Log(Setting.String52 + exp.ToString());
                }
            });
        }
        /// <summary>
        ///     更新用户头像和个性签名
        /// </summary>
        /// <param name="param"></param>
        /// <param name="callback"></param>
        public void UpdateUserSignatureAndPic(string param, IJavascriptCallback callback)
        {
            // Unlike UpdateUserSignature, this runs on the caller's thread, so the post blocks it
            // until the server replies.
            try
            {
                JObject jParam = JsonConvert.DeserializeObject(param) as JObject;
                if (jParam == null)
                {
                    return;
                }
                // These explicit casts throw when IsCustomHead or thumb is missing or not
                // convertible. The exception is only logged, and no alert is shown.
                int istmp = (int)jParam["IsCustomHead"];
                int thumb = (int)jParam["thumb"];
                string str_UserHeadPic = (string) (jParam["UserHeadPic"]);
                string str_UserSignature = (string)(jParam["UserSignature"]);
                // The object is rebuilt before posting. With a custom head, the picture path is
                // swapped for the file's bytes, which Json.NET writes as a base64 string, and
                // thumb is dropped. Otherwise no UserHeadPic is sent. UserSignature is always
                // added back.
                jParam.Remove("UserHeadPic");
                jParam.Remove("UserSignature");
                if (istmp > 0)
                {
                    var filepath = str_UserHeadPic;
                    if (filepath == null)
                    {
                        jParam["UserHeadPic"] = "";
                    }
                    else
                    {
                        // A path that cannot be read throws here and ends in the log only.
                        jParam["UserHeadPic"] = File.ReadAllBytes(filepath.ToString());
                    }
                    jParam.Remove("thumb");
                }
                jParam.Remove("IsCustomHead");
                jParam["UserSignature"] = str_UserSignature;
                string url = Config.ServerURL + "/SynMultiData";
                var result = HttpModule.HttpPost_WithAuth(url, jParam);
                EnumErrorCode code = EnumErrorCode.error;
                JObject data = null;
                if (result.StatusCode == HttpStatusCode.OK)
                    data = JsonConvert.DeserializeObject(result.Html) as JObject;
                else
                {
                    parentForm.Invoke(new Action(() =>
                    {
                        ((FSettings)parentForm).ExecuteJavascript("alert('" + LandaTix.Res.Setting.String1 + "')");
                    }));
                    // A non-200 status shows the failure alert and stops before the body is read.
                    return; ;
                }
                code = (EnumErrorCode)CheckData.Check_Int(data["error_code"]);
                if (code == EnumErrorCode.success)
                {
                    // The success alert shows the message followed by the whole reply.
                    // JsonConvert.ToString with a single quote escapes the text into a valid JS
                    // string literal.
                    parentForm.Invoke(new Action(() =>
                    {
                        ((FSettings)parentForm).ExecuteJavascript("alert(" + JsonConvert.ToString(Setting.String52 + JsonConvert.SerializeObject(data, Formatting.None), '\'') + ")");
                    }));
                }
                else
                {
                    parentForm.Invoke(new Action(() =>
                    {
                        ((FSettings)parentForm).ExecuteJavascript("alert('" + Setting.String9840 + "')");
                    }));
                }
            }
            catch (Exception exp)
            {
                    LogHelper.Log(Setting.String53 + exp.ToString());
            }
        }

        /// <summary>
        ///     更新用户静态密码
        /// </summary>
        /// <param name="param"></param>
        /// <param name="callback"></param>
        public void UpdateUserPwd(string param, IJavascriptCallback callback)
        {
            try
            {
                JObject jParam = JsonConvert.DeserializeObject(param) as JObject;
                if (jParam == null)
                {
                    return;
                }

                string str_UserSign = CheckData.Check_String(jParam["UserSign"]);
                string url = Config.ServerURL + "/SynMultiData";
                // The page's object is posted unchanged, with no check on its fields.
                var result = HttpModule.HttpPost_WithAuth(url, jParam);
                EnumErrorCode code = EnumErrorCode.error;
                JObject jData = null;
                if (result.StatusCode == HttpStatusCode.OK)
                {
                    jData = JsonConvert.DeserializeObject(result.Html) as JObject;
                }
                else
                {
                    parentForm.Invoke(new Action(() =>
                    {
                        ((FSettings)parentForm).ExecuteJavascript("alert('" + LandaTix.Res.Setting.String1 + "')");
                    }));
                    return;
                }

                code = (EnumErrorCode)CheckData.Check_Int(jData["error_code"]);
                // A single marshalled call covers both outcomes. On success, the reply's data is
                // shown in the alert as an escaped single-quoted JS string.
                parentForm.Invoke(new Action(() =>
                {
                    if (code == EnumErrorCode.success)
                    {
                        ((FSettings)parentForm).ExecuteJavascript("alert(" + JsonConvert.ToString(JsonConvert.SerializeObject(jData["data"], Formatting.None), '\'') + ")");
                    }
                    else
                    {
                        ((FSettings)parentForm).ExecuteJavascript("alert('" + Setting.String7 + "')");
                    }
                }));
            }
            catch (Exception exp)
            {
                // As in the other methods, the exception is only logged, and the page sees
                // nothing.
                LogHelper.Log(Setting.String54 + exp.ToString());
            }

        }
    }
}
