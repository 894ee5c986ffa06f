/*
 * Builds a three-item list of names, passes it to the GetSystemSettings overload and reads the
 * HTTP response as JSON. A status field in that JSON is cast to EnumErrorCode; on success, a
 * parameter list is converted into a JObject and stored in data. On the UI thread, success sends
 * the serialized data to callback, while any other outcome runs a script in parentForm.
 */
using LandaTix.Code.Common;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using CefSharp;
using CefSharp.WinForms;
using CefSharp.WinForms.Internals;
using LandaTix.Forms;
using Newtonsoft.Json.Linq;
using System.Net;
using LandaTix.Code.Enums;
using LandaTix.Code.Models;

namespace LandaTix.Code.JSObjects.Settings
{
    /// <summary>
    /// 相关设置
    /// </summary>
    public partial class JSSettings
    {
        /// <summary>
        /// 获取系统配置
        /// </summary>
        public void GetSystemSettings()
        {
            try
            {
                JObject data = new JObject();
                List<object> objs = new List<object>();
                objs.Add(new { name = GetString(101012) });
                objs.Add(new { name = GetString(101044) });
                objs.Add(new { name = GetString(101064) });

                var result = GetSystemSettings(objs);
                // Starting as error means a non-OK status, a non-object body or a failed check all
                // take the error branch.
                EnumErrorCode code = EnumErrorCode.error;
                if (result.StatusCode == HttpStatusCode.OK)
                {
                    // The as-cast gives null when the body is a JSON array or plain value.
                    var jObj = JsonConvert.DeserializeObject(result.Html) as JObject;
                    if (jObj != null)
                    {
                        code = (EnumErrorCode)CheckData.Check_Int(jObj[GetString(11262)]);
                        if (code == EnumErrorCode.success)
                        {
                            var @params = jObj[GetString(11286)].ToObject<List<ParamItem>>();

                            data[GetString(104744)] = Consts.ParamsToJObject(@params);
                        }
                    }
                }

                // Runs the lambda directly if already on the UI thread, otherwise marshals it
                // there.
                parentForm.InvokeOnUiThreadIfRequired(() =>
                {
                    if (code == EnumErrorCode.success)
                    {
                        callback.ExecuteAsync(JsonConvert.SerializeObject(data, Newtonsoft.Json.Formatting.None));
                    }
                    else
                    {
                        parentForm.ExecuteJavascript(GetString(102950) + Res.Public.String48 + GetString(19316));
                    }
                });
            }
            catch (Exception ex)
            {
                // After an exception, neither the callback nor the script runs.
                LogHelper.Log(GetString(104760) + ex.ToString());
            }
        }

    }
}
