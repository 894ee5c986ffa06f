/*
 * Two page calls post the page's JSON to the server with authentication and answer by running
 * script in the hosting form. A reply counts as success only when the status is OK, the body
 * parses as a JSON object and its code field equals success. The method then moves to the UI
 * thread and runs either the named callback with the reply's data or a fixed error script.
 * Exceptions, including bad input JSON, are only logged, so the page gets no answer in that case.
 */
using CefSharp.WinForms.Internals;
using Microsoft.Win32;
using LandaTix.Code.Common;
using LandaTix.Code.Enums;
using LandaTix.Forms;
using LandaTix.Res;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Web;
using System.Windows.Forms;

namespace LandaTix.Code.JSObjects.Settings
{
    public partial class JSSettings
    {
        /// <summary>
        /// 获取自定义背景列表
        /// </summary>
        /// <param name="json">{"page":1,"size":10}</param>
        public void GetDiy_Bgs(string json, string callback)
        {
            try
            {
                JObject jParam = JsonConvert.DeserializeObject<JObject>(json);
                if (jParam == null) return;
                // page and size are read before posting so they can be written back into the
                // reply's data.
                int page = CheckData.Check_Int(jParam["page"]);
                int size = CheckData.Check_Int(jParam["size"]);
                string url = Config.ServerURL + "/meet/bg/getDiy";
                // The original JSON text is parsed again and posted as is.
                HttpResult html = HttpModule.HttpPost_WithAuth(url, JsonConvert.DeserializeObject(json));
                bool success = false;
                JObject jData = null;
                if (html.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    // A body that is not a JSON object, such as an array or a bare value, becomes
                    // null through the as cast and counts as failure.
                    jData = JsonConvert.DeserializeObject(html.Html) as JObject;
                    if (jData != null)
                    {
                        EnumErrorCode err = (EnumErrorCode)(CheckData.Check_Int(jData["code"]));
                        bool inited = err == EnumErrorCode.success;//数据是否正确
                        if (inited) success = true;
                    }
                }
                // The lambda captures success and jData, which are both set before the switch to
                // the UI thread and not changed after it.
                parentForm.InvokeOnUiThreadIfRequired(() =>
                {
                    if (success)//如果成功
                    {
                        // Copies page and size into the data object. For example, a request with
                        // page 2 and size 10 returns data with page 2 and size 10 added beside the
                        // server's fields.
                        jData["data"]["page"] = page;
                        jData["data"]["size"] = size;
                        parentForm.ExecuteJavascript(callback + Setting.GetDiyBgOk1 + JsonConvert.SerializeObject(jData["data"], Newtonsoft.Json.Formatting.None) + Setting.GetDiyBgOk2);
                    }
                    else
                    {
                        // The error script does not use callback, so the page's callback runs only
                        // on success.
                        parentForm.ExecuteJavascript(Setting.GetDiyBgError1 + Setting.String1 + Setting.GetDiyBgError2);
                    }
                });
            }
            catch (Exception ex)
            {
                LogHelper.Log("GetDiy_Bgs得到错误" + ex.ToString());
            }
        }

        /// <summary>
        /// 获取会议室设置列表
        /// </summary>
        public void GetRoomSetting(string json, string callback)
        {
            try
            {
                // Unlike GetDiy_Bgs, the input is not parsed first, so no page or size is read and
                // the reply's data is passed on unchanged.
                string url = Config.ServerURL + "/meet/bg/getDiy";
                HttpResult html = HttpModule.HttpPost_WithAuth(url, JsonConvert.DeserializeObject(json));
                bool success = false;
                JObject jData = null;
                if (html.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    jData = JsonConvert.DeserializeObject(html.Html) as JObject;
                    if (jData != null)
                    {
                        EnumErrorCode err = (EnumErrorCode)(CheckData.Check_Int(jData["code"]));
                        bool inited = err == EnumErrorCode.success;//数据是否正确
                        if (inited) success = true;
                    }
                }
                parentForm.InvokeOnUiThreadIfRequired(() =>
                {
                    if (success)//如果成功
                    {
                        parentForm.ExecuteJavascript(callback + Setting.GetDiyBgOk1 + JsonConvert.SerializeObject(jData["data"], Newtonsoft.Json.Formatting.None) + Setting.GetDiyBgOk2);
                    }
                    else
                    {
                        // The error script differs from GetDiy_Bgs's only in its middle message
                        // resource.
                        parentForm.ExecuteJavascript(Setting.GetDiyBgError1 + Setting.String52 + Setting.GetDiyBgError2);
                    }
                });
            }
            catch (Exception ex)
            {
                LogHelper.Log("GetDiy_Bgs得到错误" + ex.ToString());
            }
        }
    }
}
