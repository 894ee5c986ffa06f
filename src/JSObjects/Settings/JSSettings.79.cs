using CefSharp;
using CefSharp.WinForms.Internals;
using LandaTix.Code.Common;
using LandaTix.Code.DataBases;
using LandaTix.Code.Enums;
using LandaTix.Code.JSObjects.Action;
using LandaTix.Code.Models;
using LandaTix.Forms;
using LandaTix.Res;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.Net;
using System.Windows.Forms;

namespace LandaTix.Code.JSObjects.Settings
{
    public partial class JSSettings
    {
        // <summary>
        /// 获取系统设置
        /// </summary>
        /// <returns></returns>
        public void GetSystemSettings(string param, IJavascriptCallback callback)
        {
            try
            {
                JObject data = new JObject();

                //请求参数
                List<object> p = new List<object>();
                // The four items are passed to the request overload in this order.
                p.Add(new bc<string>("获取系统设置"));
                p.Add(new bc<string>("获取群邀请设置"));
                p.Add(new bc<string>("获取验证设置"));
                p.Add(new bc<string>(""));

                //请求服务器
                HttpResult res = GetSystemSettings(p);

                JObject o = null;
                // Stays error unless the server replies 200 with a JSON object whose code is
                // success, so any other reply leads to the failure tip.
                EnumErrorCode code = EnumErrorCode.error;

                //成功
                if (res.StatusCode == HttpStatusCode.OK)
                {
                    //转换JSON结果
                    o = JsonConvert.DeserializeObject(res.Html) as JObject;

                    if (o != null)
                    {
                        code = (EnumErrorCode)CheckData.Check_Int(o["code"]);

                        if (code == EnumErrorCode.success)
                        {
                            // The "data" array is read as name/value items and turned into one
                            // object.
                            List<ParamItem> pms = ((JToken)o["data"]).ToObject<List<ParamItem>>();

                            data["systemset"] = Consts.ParamsToJObject(pms);
                        }
                    }
                }

                // The web page can only be scripted from the UI thread, so the result is handed
                // over here; code and data are read when the delegate runs.
                this.parentForm.InvokeOnUiThreadIfRequired(() =>
                {
                    if (code == EnumErrorCode.success)
                    {
                        // The callback is invoked only on success, with the settings under the
                        // "systemset" key; on failure the page gets a tip instead.
                        callback.ExecuteAsync(new object[]
                                   {
                                  JsonConvert.SerializeObject(data, Formatting.None)
                                   });
                        return;
                    }
                    this.parentForm.ExecuteJavascript(string.Concat("app.tip('{0}',", Public.String48, "');"));
                });
            }
            catch (Exception ex)
            {
                // Exceptions are only logged, so the page gets neither a tip nor the callback.
                LogHelper.Log("获取用户个人签名消息记录异常：" + ex.ToString());
            }
        }

        /// <summary>
        /// 修改验证设置
        /// </summary>
        /// <returns></returns>
        public void ModifyVerifySetting(string param, IJavascriptCallback callback)
        {
            try
            {
                string requestStr = Config.ServerURL + "/systemset/verifymodify";
                // The page's JSON is posted unchanged; text that is not valid JSON throws and ends
                // in the catch below.
                HttpResult res = HttpModule.HttpPost_WithAuth(requestStr, JsonConvert.DeserializeObject(param));

                EnumErrorCode code = EnumErrorCode.error;
                JObject o = null;

                //成功
                if (res.StatusCode == HttpStatusCode.OK)
                {
                    //转换JSON结果
                    o = JsonConvert.DeserializeObject(res.Html) as JObject;

                    if (o != null)
                    {
                        code = (EnumErrorCode)CheckData.Check_Int(o["code"]);
                    }
                }

                this.parentForm.InvokeOnUiThreadIfRequired(() =>
                {
                    if (code == EnumErrorCode.success)
                    {
                        this.parentForm.ExecuteJavascript("app.tip('{0}');");
                        return;
                    }
                    // A no-data code gets its own tip; every other code, including an unparsed
                    // reply, gets the general failure tip.
                    if (code == EnumErrorCode.batchsend_no_data)
                    {
                        this.parentForm.ExecuteJavascript(string.Concat("app.tip('{0}',", Public.String47, "');"));
                        return;
                    }
                    this.parentForm.ExecuteJavascript(string.Concat("app.tip('{0}',", Setting.String52, "');"));
                });
            }
            catch (Exception ex)
            {
                LogHelper.Log("获取用户个人签名消息记录异常：" + ex.ToString());
            }
        }

        /// <summary>
        /// 提交群邀请信息
        /// </summary>
        /// <param name="param"></param>
        /// <param name="callback"></param>
        public void UploadGroupInvite(string param, IJavascriptCallback callback)
        {
            try
            {
                string requestStr = Config.ServerURL + "/systemset/groupinvitemodify";
                HttpResult res = HttpModule.HttpPost_WithAuth(requestStr, JsonConvert.DeserializeObject(param));

                JObject o = null;
                // A non-200 status skips parsing, leaving the code at error.
                bool success = res.StatusCode == HttpStatusCode.OK;
                EnumErrorCode code = EnumErrorCode.error;

                if (success)
                {
                    o = JsonConvert.DeserializeObject(res.Html) as JObject;

                    if (o != null)
                    {
                        code = (EnumErrorCode)CheckData.Check_Int(o["code"]);
                    }
                }

                this.parentForm.InvokeOnUiThreadIfRequired(() =>
                {
                    if (code == EnumErrorCode.success)
                    {
                        this.parentForm.ExecuteJavascript(string.Concat("app.tip('{0}',", Public.String48, "');")); ;
                        return;
                    }
                    this.parentForm.ExecuteJavascript(string.Concat("app.tip('{0}',", Public.String47, "');"));
                });
            }
            catch (Exception ex)
            {
                LogHelper.Log("提交群邀请信息异常" + ex.ToString());
            }
        }
    }
}
