/*
 * Three handlers take a JSON string from page script and POST it, with auth, to a server path made
 * of Config.ServerURL plus a Setting constant. Each reads a numeric code from the JSON reply and
 * then runs a script on parentForm on the UI thread to report success or failure. A non-OK status,
 * or a reply that is not a JSON object, counts as EnumErrorCode.error. Any exception is caught and
 * logged with a prefix specific to that handler, and then no script runs.
 */
using LandaTix.Code.Common;
using LandaTix.Code.Enums;
using CefSharp.WinForms.Internals;
using LandaTix.Forms;
using LandaTix.Res;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Windows.Forms;

namespace LandaTix.Code.JSObjects.Settings
{
    /// <summary>
    /// JS和C#交互，设置
    /// </summary>
    public partial class JSSettings
    {
        #region 修改个性签名

        /// <summary>
        /// The param string is parsed with JsonConvert.DeserializeObject before posting, so text
        /// that is not valid JSON throws here and ends in the catch block.
        /// </summary>
        public void Sett_PersonSign(string param)
        {
            try
            {
                string url = Config.ServerURL + Setting.String3;
                HttpResult httpResult = HttpModule.HttpPost_WithAuth(url, JsonConvert.DeserializeObject(param));
                bool flag = httpResult.StatusCode == System.Net.HttpStatusCode.OK;
                JObject result = null;
                // Only a 200 reply body is parsed, so any other status leaves result null and
                // takes the error branch.
                if (flag)
                {
                    // The "as JObject" cast turns a reply that is a JSON array or scalar into
                    // null, which is treated the same as a failed request.
                    result = JsonConvert.DeserializeObject(httpResult.Html) as JObject;
                }
                bool flag2 = result != null;
                EnumErrorCode code;
                if (flag2)
                {
                    // The value under Setting.String1 goes through CheckData.Check_Int and is cast
                    // to EnumErrorCode, and only a result equal to success counts.
                    code = (EnumErrorCode)CheckData.Check_Int(result[Setting.String1]);
                }
                else
                {
                    code = EnumErrorCode.error;
                }
                // The script call is marshalled to the form's UI thread through the CefSharp
                // helper, and code is captured by the delegate.
                this.parentForm.InvokeOnUiThreadIfRequired(delegate ()
                {
                    bool flag3 = code == EnumErrorCode.success;
                    if (flag3)
                    {
                        this.parentForm.ExecuteJavascript(Setting.String7);
                    }
                    else
                    {
                        // Every non-success code produces the same script, built by joining three
                        // constants.
                        this.parentForm.ExecuteJavascript(Setting.String10 + Setting.String52 + Setting.String9);
                    }
                });
            }
            catch (Exception ex)
            {
                // Errors from parsing, posting or reading the reply all end here, so the page gets
                // no script callback.
                LogHelper.Log(Setting.String13 + ex.ToString());
            }
        }

        #endregion

        #region 修改设置

        /// <summary>
        /// This follows the same flow as Sett_PersonSign and differs only in its endpoint constant
        /// and log prefix.
        /// </summary>
        public void Sett_Update(string param)
        {
            try
            {
                string url = Config.ServerURL + Setting.String14;
                HttpResult httpResult = HttpModule.HttpPost_WithAuth(url, JsonConvert.DeserializeObject(param));
                bool flag = httpResult.StatusCode == System.Net.HttpStatusCode.OK;
                JObject result = null;
                if (flag)
                {
                    result = JsonConvert.DeserializeObject(httpResult.Html) as JObject;
                }
                bool flag2 = result != null;
                EnumErrorCode code;
                if (flag2)
                {
                    code = (EnumErrorCode)CheckData.Check_Int(result[Setting.String1]);
                }
                else
                {
                    code = EnumErrorCode.error;
                }
                this.parentForm.InvokeOnUiThreadIfRequired(delegate ()
                {
                    bool flag3 = code == EnumErrorCode.success;
                    if (flag3)
                    {
                        this.parentForm.ExecuteJavascript(Setting.String7);
                    }
                    else
                    {
                        this.parentForm.ExecuteJavascript(Setting.String10 + Setting.String52 + Setting.String9);
                    }
                });
            }
            catch (Exception ex)
            {
                LogHelper.Log(Setting.String15 + ex.ToString());
            }
        }

        #endregion

        #region 修改微聊号

        /// <summary>
        /// This follows the same flow as the other handlers, except that on success the page also
        /// receives a field taken from the reply.
        /// </summary>
        public void Sett_TelsaRenID(string param)
        {
            try
            {
                string url = Config.ServerURL + Setting.String17;
                HttpResult httpResult = HttpModule.HttpPost_WithAuth(url, JsonConvert.DeserializeObject(param));
                bool flag = httpResult.StatusCode == System.Net.HttpStatusCode.OK;
                JObject jData = null;
                bool flag2 = flag;
                if (flag2)
                {
                    jData = JsonConvert.DeserializeObject(httpResult.Html) as JObject;
                }
                else
                {
                    jData = null;
                }
                bool flag3 = jData != null;
                EnumErrorCode code;
                if (flag3)
                {
                    code = (EnumErrorCode)CheckData.Check_Int(jData[Setting.String1]);
                }
                else
                {
                    code = EnumErrorCode.error;
                }
                this.parentForm.InvokeOnUiThreadIfRequired(delegate ()
                {
                    bool flag4 = code == EnumErrorCode.success;
                    if (flag4)
                    {
                        // jData is non-null here because success requires a parsed reply. Its
                        // value under Setting.String28 is serialized without indentation and
                        // placed between String26 and String32, so the script gets it as a JSON
                        // literal.
                        this.parentForm.ExecuteJavascript(Setting.String26 + JsonConvert.SerializeObject(jData[Setting.String28], Formatting.None) + Setting.String32);
                    }
                    else
                    {
                        this.parentForm.ExecuteJavascript(Setting.String10 + Setting.String52 + Setting.String9);
                    }
                });
            }
            catch (Exception ex)
            {
                // The log prefix differs per handler so the logged failures can be told apart.
                LogHelper.Log(Setting.String33 + ex.ToString());
            }
        }

        #endregion
    }
}
