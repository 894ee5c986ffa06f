/*
 * Handles account deletion and logout by posting the page-supplied JSON to the Setting endpoints
 * with authentication, then showing the outcome through the page's notice() function. Both methods
 * run the HTTP call synchronously on the calling thread and only marshal the notice to the UI
 * thread. Success is read from the reply's data field, not from code, and no callback name is
 * involved.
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
    /// <summary>
    /// 设置相关函数
    /// </summary>
    public partial class JSSettings
    {
        /// <summary>
        /// 删除帐号
        /// </summary>
        public void DeleteAccount(string param)
        {
            // Same flow as ChangePassword, against the DeleteAccount endpoint.
            try
            {
                string url = Config.ServerURL + "/api/Setting/DeleteAccount";

                // Blocks whichever thread called this method until the server answers or the
                // request fails.
                HttpResult hr = HttpModule.HttpPost_WithAuth(url, JsonConvert.DeserializeObject(param));

                // Defaults to error, so a non-OK status or a body that is not a JSON object shows
                // the failure notice.
                EnumErrorCode code = EnumErrorCode.error;

                JObject res = null;

                if (hr.StatusCode == HttpStatusCode.OK)
                    res = JsonConvert.DeserializeObject(hr.Html) as JObject;

                // The outcome is taken from the data field through Check_Int; the reply's code
                // field is not consulted here.
                if (res != null)
                    code = (EnumErrorCode)CheckData.Check_Int(res["data"]);

                // Only the notice is run on the UI thread; everything before it ran on the
                // caller's thread.
                parentForm.InvokeOnUiThreadIfRequired(() =>
                {
                    if (code == EnumErrorCode.success)
                    {
                        parentForm.ExecuteJavascript("notice(true, '删除帐号成功');");
                    }
                    else
                    {
                        parentForm.ExecuteJavascript("notice(false, '" + Setting.String52 + "');");
                    }
                });
            }
            catch (Exception ex)
            {
                // Exceptions are only logged, so the page shows no notice when the request throws.
                LogHelper.Log("DeleteAccount: " + ex.ToString());
            }
        }

        /// <summary>
        /// 退出登录
        /// </summary>
        public void ExitLogin(string param)
        {
            // Same flow again; here notice() also gets a title argument, and the failure message
            // joins two strings.
            try
            {
                string url = Config.ServerURL + "/api/Setting/ExitLogin";

                HttpResult hr = HttpModule.HttpPost_WithAuth(url, JsonConvert.DeserializeObject(param));

                // Same default as DeleteAccount: anything short of a parsed object whose data maps
                // to success counts as failure.
                EnumErrorCode code = EnumErrorCode.error;

                JObject res = null;

                if (hr.StatusCode == HttpStatusCode.OK)
                    res = JsonConvert.DeserializeObject(hr.Html) as JObject;

                if (res != null)
                    code = (EnumErrorCode)CheckData.Check_Int(res["data"]);

                parentForm.InvokeOnUiThreadIfRequired(() =>
                {
                    if (code == EnumErrorCode.success)
                    {
                        parentForm.ExecuteJavascript("notice(true, '" + Setting.String57 + "', '" + Setting.String37 + "');");
                    }
                    else
                    {
                        parentForm.ExecuteJavascript("notice(false, '" + Setting.String57 + "', '" + Setting.String19 + Setting.String53 + "');");
                    }
                });
            }
            catch (Exception ex)
            {
                // As in DeleteAccount, a thrown exception leaves the page without any notice.
                LogHelper.Log("ExitLogin: " + ex.ToString());
            }
        }
    }
}
