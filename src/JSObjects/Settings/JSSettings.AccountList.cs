/*
 * Both methods relay a request from the page hosted in parentForm to the server and report back
 * through JavaScript. Each one posts the caller's JSON with HttpModule.HttpPost_WithAuth to
 * Config.ServerURL plus a path from ol99ukmDA, then parses the reply and reads its "code". Script
 * runs on the UI thread: a fixed error script built around Setting.String52 on failure, or the
 * named callback with the reply's "jData" member on success. Exceptions are logged and swallowed,
 * so the page then gets no script at all.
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
        /// <summary>
        /// 修改密码
        /// </summary>
        public void ModifyPwd(string json, string callback)
        {
            try
            {
                // The request body is the caller's JSON parsed into a generic object, so it is
                // sent as structured JSON rather than as a quoted string.
                var url = $"{Config.ServerURL}{btFy13pd5uf4WC4h18.kgbOBx7BanbFa22Hp9.ol99ukmDA(138480)}";
                HttpResult result = HttpModule.HttpPost_WithAuth(url, JsonConvert.DeserializeObject(json));
                JObject jData = null;
                EnumErrorCode code = EnumErrorCode.error;
                // code starts as error and changes only when the status is 200 and the body parses
                // to a JObject, so a non-200 status or a non-object body both fall through to the
                // error script.
                bool success = result.StatusCode == HttpStatusCode.OK;

                if (success)
                {
                    jData = JsonConvert.DeserializeObject(result.Html) as JObject;
                    bool isJData = jData != null;
                    if (isJData)
                    {
                        code = (EnumErrorCode)CheckData.Check_Int(jData["code"]);
                    }
                }

                // The UI thread runs script on the form: HTTP and parsing stay on the calling
                // thread, and only ExecuteJavascript is marshalled.
                this.parentForm.InvokeOnUiThreadIfRequired(
                    new Action(() =>
                    {
                        if (code != EnumErrorCode.success)
                        {
                            // Any code other than success, including the error default, runs this
                            // same fixed script and skips the callback.
                            this.parentForm.ExecuteJavascript(btFy13pd5uf4WC4h18.kgbOBx7BanbFa22Hp9.ol99ukmDA(102950) + Setting.String52 + btFy13pd5uf4WC4h18.kgbOBx7BanbFa22Hp9.ol99ukmDA(19316));
                            return;
                        }

                        // The callback gets only the "jData" member, serialized on one line
                        // between two fixed fragments.
                        this.parentForm.ExecuteJavascript(callback + btFy13pd5uf4WC4h18.kgbOBx7BanbFa22Hp9.ol99ukmDA(9778) + JsonConvert.SerializeObject(jData["jData"], Formatting.None) + btFy13pd5uf4WC4h18.kgbOBx7BanbFa22Hp9.ol99ukmDA(9840));    //调用回调方法
                    })
                );
            }
            catch (Exception exp)
            {
                // A failed request or parse ends here, and the page gets neither the error script
                // nor the callback.
                LogHelper.Log($"{btFy13pd5uf4WC4h18.kgbOBx7BanbFa22Hp9.ol99ukmDA(138556)}{exp.ToString()}");
            }
        }

        /// <summary>
        /// 获取账号列表，未传分页参数时不请求
        /// </summary>
        public void GetAccountList(string json, string callback)
        {
            try
            {
                var pageInfo = JsonConvert.DeserializeObject<JObject>(json);
                var isPageInfo = pageInfo != null;
                // This returns without a callback only when the whole input deserializes to null,
                // for example the text null.
                if (!isPageInfo)
                {
                    return;
                }
                // The page and size values are read before the request so they can be written back
                // into the reply.
                int page = CheckData.Check_Int(pageInfo["page"]);
                int size = CheckData.Check_Int(pageInfo["size"]);

                var url = $"{Config.ServerURL}{btFy13pd5uf4WC4h18.kgbOBx7BanbFa22Hp9.ol99ukmDA(138614)}";
                HttpResult result = HttpModule.HttpPost_WithAuth(url, JsonConvert.DeserializeObject(json));
                bool success = false;
                JObject jData = null;
                if (result.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    jData = JsonConvert.DeserializeObject(result.Html) as JObject;
                    bool isJData = (jData != null);
                    if (isJData)
                    {
                        EnumErrorCode code = (EnumErrorCode)CheckData.Check_Int(jData["code"]);
                        if (code == EnumErrorCode.success)
                        {
                            success = true;
                        }
                    }
                }

                this.parentForm.InvokeOnUiThreadIfRequired(
                    new Action(() =>
                    {
                        if (!success)
                        {
                            this.parentForm.ExecuteJavascript(btFy13pd5uf4WC4h18.kgbOBx7BanbFa22Hp9.ol99ukmDA(102950) + Setting.String52 + btFy13pd5uf4WC4h18.kgbOBx7BanbFa22Hp9.ol99ukmDA(19316));
                            return;
                        }

                        // These lines echo the requested page and size into the returned data, so
                        // the callback sees which page it received.
                        jData["jData"]["page"] = page;
                        jData["jData"]["size"] = size;
                        this.parentForm.ExecuteJavascript(callback + btFy13pd5uf4WC4h18.kgbOBx7BanbFa22Hp9.ol99ukmDA(9778) + JsonConvert.SerializeObject(jData["jData"], Formatting.None) + btFy13pd5uf4WC4h18.kgbOBx7BanbFa22Hp9.ol99ukmDA(9840));
                    })
                );
            }
            catch (Exception exp)
            {
                // The log entry uses a different fixed prefix than the one in ModifyPwd.
                LogHelper.Log(btFy13pd5uf4WC4h18.kgbOBx7BanbFa22Hp9.ol99ukmDA(138682) + exp.ToString());
            }
        }
    }
}
