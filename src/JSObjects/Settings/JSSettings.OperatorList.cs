/*
 * Two handlers for the settings front end that post a JSON payload to a server endpoint on a
 * background task and report the outcome to the page through JavaScript run on the parent form.
 * The reply is turned into an EnumErrorCode: a non-OK HTTP status means error, and an OK status
 * means success unless the body is a JSON object whose "code" field gives another value.
 * SetOperatorList can first rewrite an ourssionid field through PermissionHelper.
 * SendModifyPerssion first checks the cached operator list and stops early on a match.
 */
using CefSharp.WinForms.Internals;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using LandaTix.Code.Common;
using LandaTix.Code.Enums;
using LandaTix.Code.Models;
using LandaTix.Forms;
using LandaTix.Res;
using System;
using System.Net;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace LandaTix.Code.JSObjects.Settings
{
    /// <summary>
    /// 设置界面前端可使用的方法
    /// </summary>
    public partial class JSSettings
    {
        #region 系统设置

        #region 把值设置到前端

        /// <summary>
        /// 设置权限列表
        /// </summary>
        public void SetOperatorList(string param)
        {
            // Runs on a thread-pool task so the caller returns at once; the page learns the
            // outcome only from the script queued below.
            Task.Run(() =>
            {
                try
                {
                    string url = Config.ServerURL + "/api/setting/setoperatorlist";

                    // A plain substring test: only when the raw text contains the key anywhere is
                    // it parsed and its ourssionid value replaced with what
                    // PermissionHelper.GetOperatorPermission returns; otherwise the string is
                    // forwarded as received.
                    if (param.IndexOf("ourssionid") != -1)
                    {
                        JObject jo = JsonConvert.DeserializeObject<JObject>(param);
                        string ourssionid = CheckData.Check_String(jo["ourssionid"]);

                        jo["ourssionid"] = PermissionHelper.GetOperatorPermission(ourssionid);

                        param = JsonConvert.SerializeObject(jo);
                    }

                    // The payload is parsed back into an untyped JSON value before posting rather
                    // than sent as a string.
                    HttpResult rs = HttpModule.HttpPost_WithAuth(url, JsonConvert.DeserializeObject(param));

                    EnumErrorCode code;
                    if (rs.StatusCode == HttpStatusCode.OK)
                    {
                        code = EnumErrorCode.success;
                        // The as-cast gives null when the body is not a JSON object, and code then
                        // stays success; a body of {"code":0} instead sets code to the enum value
                        // 0.
                        JObject jData = JsonConvert.DeserializeObject((string)rs.Html) as JObject;
                        if (jData != null)
                        {
                            code = (EnumErrorCode)CheckData.Check_Int(jData["code"]);
                        }
                    }
                    else
                    {
                        code = EnumErrorCode.error;
                    }

                    // Script is marshalled to the form's UI thread because this code runs on a
                    // worker thread.
                    parentForm.InvokeOnUiThreadIfRequired(() =>
                    {
                        if (code == EnumErrorCode.success)
                        {
                            parentForm.ExecuteJavascript("alert('对方长时间未回复，请重试。');");
                        }
                        else
                        {
                            parentForm.ExecuteJavascript(string.Concat("alert('", Res.Setting.String7, "');"));
                        }
                    });
                }
                catch (Exception ex)
                {
                    // Failures are only logged, so the page gets no alert for them.
                    LogHelper.Log("设置权限：" + ex.ToString());
                }
            });
        }

        public void SendModifyPerssion(string param)
        {
            Task.Run(() =>
            {
                try
                {
                    JObject jo = JsonConvert.DeserializeObject<JObject>(param);

                    // A payload without roleid makes this line throw, and the catch below only
                    // logs it.
                    int roleid = CheckData.Check_Int(jo["roleid"].ToString());
                    // A role id already present in the cached operator list shows the String39
                    // alert and returns before any request is sent.
                    bool exist = SettingCacheManager.GetOperatorList(v => v.roleid == roleid).Count > 0;
                    if (exist)
                    {
                        parentForm.ExecuteJavascript("alert('" + Res.Setting.String39 + "');");
                        return;
                    }

                    string url = Config.ServerURL + "/api/setting/sendeditpermission";

                    HttpResult rs = HttpModule.HttpPost_WithAuth(url, JsonConvert.DeserializeObject(param));

                    EnumErrorCode code;
                    if (rs.StatusCode == HttpStatusCode.OK)
                    {
                        code = EnumErrorCode.success;
                        JObject jData = JsonConvert.DeserializeObject((string)rs.Html) as JObject;
                        if (jData != null)
                        {
                            code = (EnumErrorCode)CheckData.Check_Int(jData["code"]);
                        }
                    }
                    else
                    {
                        code = EnumErrorCode.error;
                    }

                    parentForm.InvokeOnUiThreadIfRequired(() =>
                    {
                        if (code == EnumErrorCode.success)
                        {
                            // On success the script also hides the settingPwd modal, shows reqinfo
                            // and hides applyinfo.
                            parentForm.ExecuteJavascript("alert('发送申请权限成功，请等待对方回复');$('#settingPwd').modal('hide');$('#reqinfo').show();$('#applyinfo').hide();");
                        }
                        else
                        {
                            parentForm.ExecuteJavascript("alert('" + Res.Setting.String3 + "');");
                        }
                    });
                }
                catch (Exception ex)
                {
                    LogHelper.Log("发送权限变更：" + ex.ToString());
                }
            });
        }

        #endregion

        #endregion
    }
}
