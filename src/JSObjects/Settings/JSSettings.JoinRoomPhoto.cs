/*
 * Three synchronous settings requests: setting the head photo, checking whether a group may be
 * joined, and submitting a join request. Each posts the page's JSON with auth and counts as
 * successful only on HTTP 200 with a JSON object whose result field equals EnumErrorCode.success.
 * The reply script is then run on the form through InvokeOnUiThreadIfRequired. Any exception,
 * including malformed page JSON, is logged under the method's name, and nothing is sent to the
 * page.
 */
using CefSharp.WinForms.Internals;
using LandaTix.Code.Common;
using LandaTix.Code.Enums;
using LandaTix.Forms;
using LandaTix.Res;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Net;

namespace LandaTix.Code.JSObjects.Settings
{
    public partial class JSSettings
    {
        #region 设置头像
        /// <summary>
        /// The success script is callback followed by the characters ', then the data, then );. So
        /// the page must pass callback as the opening of a call whose first argument is an unclosed
        /// quoted string. For example, callback fn('x with data {"a":1} runs fn('x',{"a":1});.
        /// </summary>
        public void SetHeadPhoto(string json, string callback)
        {
            try
            {
                //服务器地址
                string url = Config.ServerURL + "/Setting/SetHeadPhoto";

                //返回的信息
                HttpResult hr = HttpModule.HttpPost_WithAuth(url, JsonConvert.DeserializeObject(json));
                // success starts false, and only a success code sets it true; the else branches
                // below leave it false.
                var success = false;
                JObject jData = null;

                //是否请求成功
                if (hr.StatusCode == HttpStatusCode.OK)
                {
                    //请求成功，响应字符串
                    var html = hr.Html;
                    // The as JObject cast turns a JSON array or scalar body into null instead of
                    // an exception, which then takes the failure path.
                    jData = JsonConvert.DeserializeObject(html) as JObject;

                    //请求是否成功
                    if (jData != null)
                    {
                        EnumErrorCode result = (EnumErrorCode)CheckData.Check_Int(jData["result"]);
                        if (result == EnumErrorCode.success)
                        {
                            success = true;
                        }
                        else
                        {
                            success = false;
                        }
                    }
                    else
                    {
                        success = false;
                    }
                }
                else
                {
                    success = false;
                }

                // jData is read only in the success branch, where it has already been parsed as
                // non-null.
                parentForm.InvokeOnUiThreadIfRequired(() =>
                {
                    if (success == true)
                    {
                        parentForm.ExecuteJavascript(callback + "',"
                            + JsonConvert.SerializeObject(jData["data"], Formatting.None) + ");");
                    }
                    //失败时提示
                    else
                    {
                        // On failure, the script ends the page's loading indicator and passes the
                        // String52 text to MiFY.Action.ExecFN.
                        parentForm.ExecuteJavascript("MiFY.Win.MsgLoading.End();MiFY.Action.ExecFN('" + Setting.String52 + "');");
                    }
                });
            }
            catch (Exception e)
            {
                LogHelper.Log("JSSettings.SetHeadPhoto异常：" + e.ToString());
            }
        }

        #endregion

        #region 检查加入群组条件
        /// <summary>
        /// Same flow and reply format as SetHeadPhoto against Setting/CheckJoinRoom. The path is
        /// appended to Config.ServerURL as given, with no slash added.
        /// </summary>
        public void CheckJoinRoom(string json, string callback)
        {
            try
            {
                //服务器地址
                string url = Config.ServerURL + "Setting/CheckJoinRoom";

                //返回的信息
                HttpResult hr = HttpModule.HttpPost_WithAuth(url, JsonConvert.DeserializeObject(json));
                var success = false;
                JObject jData = null;

                //是否请求成功
                if (hr.StatusCode == HttpStatusCode.OK)
                {
                    //请求成功，响应字符串
                    var html = hr.Html;
                    jData = JsonConvert.DeserializeObject(html) as JObject;

                    //请求是否成功
                    if (jData != null)
                    {
                        EnumErrorCode result = (EnumErrorCode)CheckData.Check_Int(jData["result"]);

                        //正常返回
                        if (result == EnumErrorCode.success)
                        {
                            success = true;
                        }
                        else
                        {
                            success = false;
                        }
                    }
                    else
                    {
                        success = false;
                    }
                }
                else
                {
                    success = false;
                }

                parentForm.InvokeOnUiThreadIfRequired(() =>
                {
                    if (success == true)
                    {
                        parentForm.ExecuteJavascript(callback + "',"
                            + JsonConvert.SerializeObject(jData["data"], Formatting.None) + ");");
                    }
                    else
                    {
                        parentForm.ExecuteJavascript("MiFY.Win.MsgLoading.End();MiFY.Action.ExecFN('" + Setting.String52 + "');");
                    }
                });
            }
            catch (Exception e)
            {
                LogHelper.Log("JSSettings.CheckJoinRoom异常：" + e.ToString());
            }
        }
        #endregion

        #region 提交加入群组申请
        /// <summary>
        /// Here callback is passed to MiFY.Action.ExecFN as a JSON string literal rather than
        /// spliced in as code. On success, MiFY.Action.Close runs first and ExecFN gets an empty
        /// object as its second argument; on failure, the loading indicator ends and no second
        /// argument is passed.
        /// </summary>
        public void SubmitJoinRoom(string json, string callback)
        {
            try
            {
                //服务器地址
                string url = Config.ServerURL + "Setting/SubmitJoinRoom";

                //返回的信息
                HttpResult hr = HttpModule.HttpPost_WithAuth(url, JsonConvert.DeserializeObject(json));

                bool success = false;
                JObject jData = null;
                //是否请求成功
                if (hr.StatusCode == HttpStatusCode.OK)
                {
                    //请求成功，响应字符串
                    var html = hr.Html;
                    jData = JsonConvert.DeserializeObject(html) as JObject;

                    //请求是否成功
                    if (jData != null)
                    {
                        EnumErrorCode result = (EnumErrorCode)CheckData.Check_Int(jData["result"]);

                        //正常返回
                        if (result == EnumErrorCode.success)
                        {
                            success = true;
                        }
                        else
                        {
                            success = false;
                        }
                    }
                    else
                    {
                        success = false;
                    }
                }
                else
                {
                    success = false;
                }

                parentForm.InvokeOnUiThreadIfRequired(() =>
                {
                    if (success == true)
                    {
                        // JsonConvert.SerializeObject quotes and escapes callback, so a name such
                        // as onJoined becomes "onJoined" in the script.
                        parentForm.ExecuteJavascript("MiFY.Action.Close();MiFY.Action.ExecFN(" + JsonConvert.SerializeObject(callback) + ",{});");
                    }
                    else
                    {
                        parentForm.ExecuteJavascript("MiFY.Win.MsgLoading.End();MiFY.Action.ExecFN(" + JsonConvert.SerializeObject(callback) + ");");
                    }
                });
            }
            catch (Exception e)
            {
                LogHelper.Log("JSSettings.SubmitJoinRoom异常：" + e.ToString());
            }
        }
        #endregion
    }
}
