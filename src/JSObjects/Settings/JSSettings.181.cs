using CefSharp;
using CefSharp.WinForms.Internals;
using Mi.Tools;
using LandaTix.Code.Common;
using LandaTix.Code.Enums;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Net;

namespace LandaTix.Code.JSObjects.Settings
{
    public partial class JSSettings
    {
        public void GetSystemSettings(string json, IJavascriptCallback callback)
        {
            try
            {
                JObject data = new JObject(); //system settings 对象
                var objs = new List<object>();
                objs.Add(new { name = Res.Public.String42 });
                objs.Add(new { name = Res.Public.String43 });
                objs.Add(new { name = Res.Public.String44 });
                objs.Add(new { name = Res.Public.String45 });
                objs.Add(new { name = Res.Public.String46 });
                objs.Add(new { name = Res.Public.String47 });
                objs.Add(new { name = Res.Public.String48 });
                objs.Add(new { name = Res.Public.String49 });
                objs.Add(new { name = Res.Public.String50 });
                objs.Add(new { name = "SystemParam10" });
                objs.Add(new { name = "SystemParam11" });
                objs.Add(new { name = "SystemParam12" });
                objs.Add(new { name = "SystemParam13" });
                objs.Add(new { name = "SystemParam14" });
                objs.Add(new { name = "SystemParam15" });

                var result = GetSystemSettings(objs);
                JObject response = null;
                // Stays error unless a 200 reply parses to a JSON object, so a failed request, or
                // a body that is an array or a scalar, shows the error tip instead of calling the
                // page back.
                EnumErrorCode code = EnumErrorCode.error;
                if (result.StatusCode == HttpStatusCode.OK)
                {
                    response = JsonConvert.DeserializeObject((result).Html) as JObject;
                    if (response != null)
                    {
                        code = (EnumErrorCode)CheckData.Check_Int(response[Res.Public.String67]);
                        if (code == EnumErrorCode.success)
                        {
                            var items = ((JToken)response[Res.Public.String52]).ToObject<List<Models.ParamItem>>();
                            data[Res.Public.String53] = Consts.ParamsToJObject(items);
                        }
                    }
                }
                // Reply on the UI thread. The page's callback runs only on success, and an
                // exception leaves the page with no reply at all.
                parentForm.InvokeOnUiThreadIfRequired(() =>
                {
                    if (code == EnumErrorCode.success)
                    {
                        callback.ExecuteAsync(JsonConvert.SerializeObject(data, Formatting.None));
                    }
                    else
                    {
                        parentForm.ShowTip("Error: " + Res.Public.String48 + ".");
                    }
                });
            }
            catch (Exception ex)
            {
                LogHelper.Log("GetSystemSetting" + ex.ToString());
            }
        }


        public void SaveSystemSettings(string json, IJavascriptCallback callback, string sender)
        {
            try
            {
                // A body that is not a JSON object throws here and is only logged, so the callback
                // never runs.
                var obj = JObject.Parse(json);
                var result = SaveSystemSetting(obj);
                JObject data = null;
                // Stays error unless the reply is a 200 whose body parses to a JSON object.
                EnumErrorCode code = EnumErrorCode.error;
                if (result.StatusCode == HttpStatusCode.OK)
                {
                    data = JsonConvert.DeserializeObject((result).Html) as JObject;
                    if (data != null)
                    {
                        code = (EnumErrorCode)CheckData.Check_Int(data[Res.Public.String67]);
                    }
                }
                parentForm.InvokeOnUiThreadIfRequired(() =>
                {
                    // Echoes the page's own json and sender with the numeric code, so the page can
                    // match each reply to its request.
                    callback.ExecuteAsync(json, (int)code, sender);
                });
            }
            catch (Exception ex)
            {
                LogHelper.Log("UpdateSystemSetting" + ex.ToString());
            }
        }


        public void UpdateSettings(string json, IJavascriptCallback callback)
        {
            try
            {
                string url = Config.ServerURL + "api/settings";
                // Posts the page's json as parsed, so input that is not an object is only logged
                // and gets no reply.
                var result = HttpModule.HttpPost_WithAuth(url, JObject.Parse(json));
                JObject data = null;
                EnumErrorCode code = EnumErrorCode.error;
                if (result.StatusCode == HttpStatusCode.OK)
                {
                    data = JsonConvert.DeserializeObject((result).Html) as JObject;
                    if (data != null)
                    {
                        code = (EnumErrorCode)CheckData.Check_Int(data[Res.Public.String67]);
                    }
                }
                parentForm.InvokeOnUiThreadIfRequired(() =>
                {
                    // Returns the posted json with the code as an int, so the page can tell which
                    // change succeeded.
                    callback.ExecuteAsync(json, (int)code);
                });
            }
            catch (Exception ex)
            {
                LogHelper.Log("UpdateSettings" + ex.ToString());
            }
        }
    }
}
