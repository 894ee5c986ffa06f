/*
 * Three handlers take a JSON string from the page script, post a request with authentication to a
 * server endpoint built from Config.ServerURL, and check both the HTTP status and an error code
 * read from the response body. On the UI thread, each then runs a script with either the response
 * data or a failure payload, through parentForm. Get and GetDetail rebuild the request from a few
 * chosen fields, while Update forwards the whole parsed input. Any exception is logged, and in
 * that case no script runs, so the page gets no reply.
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
    /// 设置页面JS交互类
    /// </summary>
    public partial class JSSettings
    {
        #region 获取系统设置
        /// <summary>
        /// 获取系统设置
        /// </summary>
        /// <param name="json"></param>
        public void Get(string json)
        {
            try
            {
                JObject jData = JsonConvert.DeserializeObject<JObject>(json);
                // Each field is read through CheckData using a key constant from Res.Setting, and
                // only these three values are sent to the server.
                string token = CheckData.Check_String(jData[Res.Setting.String1]);
                int page = CheckData.Check_Int(jData[Res.Setting.String2]);
                int size = CheckData.Check_Int(jData[Res.Setting.String3]);

                string url = Config.ServerURL + Res.Setting.String4;
                // The anonymous object takes its property names from the local variable names, so
                // renaming a local also renames that request property.
                HttpResult result = HttpModule.HttpPost_WithAuth(url, new
                {
                    token,
                    page,
                    size,
                });

                bool success = result.StatusCode == HttpStatusCode.OK;

                // jData is reset before it is reused for the response, so the request object can
                // never be mistaken for server data.
                jData = null;
                if (success)
                {
                    jData = JsonConvert.DeserializeObject(result.Html) as JObject;
                    // success is cleared here so it becomes true again only if the body is a JSON
                    // object with a success code. For example, a 200 status with an array body
                    // fails, because the as-cast yields null.
                    success = false;
                    if (jData != null)
                    {
                        var code = (EnumErrorCode)CheckData.Check_Int(jData[Res.Setting.String5]);
                        success = code == EnumErrorCode.success;
                    }
                }

                //将结果回调给js
                this.parentForm.InvokeOnUiThreadIfRequired(() =>
                {
                    // The closure captures success and jData, so neither may be reassigned after
                    // InvokeOnUiThreadIfRequired is called.
                    if (success)
                    {
                        // The requested page and size are written into the returned object, so the
                        // script gets the paging values back with the data.
                        jData[Res.Setting.String17][Res.Setting.String6] = page;
                        jData[Res.Setting.String17][Res.Setting.String7] = size;
                        // The script call is a prefix, then the compact JSON of only the String17
                        // member, then a suffix.
                        this.parentForm.ExecuteJavascript(Res.Setting.String8 + JsonConvert.SerializeObject(jData[Res.Setting.String17], Formatting.None) + Res.Setting.String9);
                    }
                    else
                    {
                        this.parentForm.ExecuteJavascript(Res.Setting.String18 + Res.Setting.String1 + Res.Setting.String19);
                    }
                });
            }
            catch (Exception ex)
            {
                // A malformed input string ends up here as well, so it is logged rather than
                // reported to the script.
                LogHelper.Log(Res.Setting.String11 + ex.ToString());
            }
        }
        #endregion

        #region 获取设置详情
        /// <summary>
        /// 获取设置详情
        /// </summary>
        /// <param name="json"></param>
        public void GetDetail(string json)
        {
            try
            {
                JObject jData = JsonConvert.DeserializeObject<JObject>(json);
                string token = CheckData.Check_String(jData[Res.Setting.String20]);
                int id = CheckData.Check_Int(jData[Res.Setting.String21]);

                string url = Config.ServerURL + Res.Setting.String22;
                HttpResult result = HttpModule.HttpPost_WithAuth(url, new
                {
                    token,
                    id,
                });

                bool success = false;
                jData = null;
                if (result.StatusCode == HttpStatusCode.OK)
                {
                    jData = JsonConvert.DeserializeObject(result.Html) as JObject;
                    if (jData != null)
                    {
                        // The result code here is read from the String13 key, while Get reads it
                        // from String5.
                        var code = (EnumErrorCode)CheckData.Check_Int(jData[Res.Setting.String13]);
                        if (code == EnumErrorCode.success)
                        {
                            success = true;
                        }
                    }
                }

                //将结果回调给js
                this.parentForm.InvokeOnUiThreadIfRequired(() =>
                {
                    if (success)
                    {
                        this.parentForm.ExecuteJavascript(Res.Setting.String23 + JsonConvert.SerializeObject(jData[Res.Setting.String17], Formatting.None) + Res.Setting.String9);
                    }
                    else
                    {
                        this.parentForm.ExecuteJavascript(Res.Setting.String18 + Res.Setting.String52 + Res.Setting.String19);
                    }
                });
            }
            catch (Exception ex)
            {
                LogHelper.Log(Res.Setting.String24 + ex.ToString());
            }
        }
        #endregion

        #region 更新系统设置
        /// <summary>
        /// 更新系统设置
        /// </summary>
        /// <param name="json"></param>
        public void Update(string json)
        {
            try
            {
                string url = Config.ServerURL + Res.Setting.String12;
                // Update reads no fields itself and passes the whole deserialized input as the
                // request body.
                HttpResult result = HttpModule.HttpPost_WithAuth(url, JsonConvert.DeserializeObject(json));
                bool success = result.StatusCode == HttpStatusCode.OK;

                // code starts at error, so a non-OK status or a body that is not an object goes to
                // the failure branch.
                EnumErrorCode code = EnumErrorCode.error;
                JObject jData = null;
                if (success)
                {
                    jData = JsonConvert.DeserializeObject(result.Html) as JObject;
                    if (jData != null)
                    {
                        code = (EnumErrorCode)CheckData.Check_Int(jData[Res.Setting.String13]);
                    }
                }

                //将结果回调给js
                this.parentForm.InvokeOnUiThreadIfRequired(() =>
                {
                    if (code == EnumErrorCode.success)
                    {
                        // Unlike Get and GetDetail, this sends the whole response object rather
                        // than one member.
                        this.parentForm.ExecuteJavascript(Res.Setting.String14 + JsonConvert.SerializeObject(jData, Formatting.None) + Res.Setting.String9);
                    }
                    else
                    {
                        // Failure uses the same prefix and suffix as success, so the script can
                        // only tell the two apart by the payload.
                        this.parentForm.ExecuteJavascript(Res.Setting.String14 + Res.Setting.String15 + Res.Setting.String9);
                    }
                });
            }
            catch (Exception ex)
            {
                LogHelper.Log(Res.Setting.String16 + ex.ToString());
            }
        }
        #endregion
    }
}
