/*
 * Both methods ask GetSystemSettings for five named settings groups, parse the reply as a JSON
 * object and read its integer "code". GetSetting_New_All turns the returned parameter list into
 * one object and passes it to a JavaScript callback, while GetSettings puts the raw "data" into a
 * script run on parentForm. Replies are always sent from the UI thread. An exception is only
 * logged, and no reply goes back to the page.
 */
using System;
using System.Collections.Generic;
using CefSharp;
using CefSharp.WinForms.Internals;
using LandaTix.Code.Common;
using LandaTix.Code.Enums;
using LandaTix.Code.Models;
namespace LandaTix.Code.JSObjects.Settings
{
	public partial class JSSettings
	{
		/// <summary>
		/// The callback runs only on success; any other outcome runs a script on parentForm
		/// instead.
		/// </summary>
		public void GetSetting_New_All(IJavascriptCallback callback)
		{
			try
			{
				Newtonsoft.Json.Linq.JObject data = new Newtonsoft.Json.Linq.JObject();
				List<object> apiArr = new List<object>();
				apiArr.Add(new
				{
					name = "userSettings"
				});
				apiArr.Add(new
				{
					name = "sysSettings"
				});
				apiArr.Add(new
				{
					name = "fileServer"
				});
				apiArr.Add(new
				{
					name = "auditState"
				});
				apiArr.Add(new
				{
					name = "userInfo"
				});
				HttpResult result = this.GetSystemSettings(apiArr);
				Newtonsoft.Json.Linq.JObject rObj = null;
				EnumErrorCode code = EnumErrorCode.error;
				// Any status other than 200 leaves rObj null, so code stays error.
				bool notTimeOut = result.StatusCode == System.Net.HttpStatusCode.OK;
				if (notTimeOut)
				{
					// The "as" cast gives null when the body parses to an array or scalar, which
					// also keeps code at error.
					rObj = (Newtonsoft.Json.JsonConvert.DeserializeObject(result.Html) as Newtonsoft.Json.Linq.JObject);
				}
				if (rObj != null)
				{
					code = (EnumErrorCode)CheckData.Check_Int(rObj["code"]);
					if (code == EnumErrorCode.success)
					{
						List<ParamItem> arr = rObj["data"].ToObject<List<ParamItem>>();
						// The page receives the settings under the "setting" key.
						data["setting"] = Consts.ParamsToJObject(arr);
					}
				}
				this.parentForm.InvokeOnUiThreadIfRequired(() =>
				{
					bool noCode = code == EnumErrorCode.success;
					if (noCode)
					{
						callback.ExecuteAsync(Newtonsoft.Json.JsonConvert.SerializeObject(data, Newtonsoft.Json.Formatting.None));
					}
					else
					{
						this.parentForm.ExecuteJavascript(Res.Public.String48 + Res.Public.String48 + "'}");
					}
				});
			}
			catch (Exception ex)
			{
				LogHelper.Log(Res.Public.String48 + ex.ToString());
			}
		}
		public void GetSettings(object args)
		{
			try
			{
				List<object> apiArr = new List<object>();
				apiArr.Add(new
				{
					name = "userInfo"
				});
				apiArr.Add(new
				{
					name = "userSettings"
				});
				apiArr.Add(new
				{
					name = "sysSettings"
				});
				apiArr.Add(new
				{
					name = "fileServer"
				});
				apiArr.Add(new
				{
					name = "auditState"
				});
				// These are the same five groups as above, listed in a different order.
				HttpResult result = this.GetSystemSettings(apiArr);
				bool notTimeOut = result.StatusCode == System.Net.HttpStatusCode.OK;
				Newtonsoft.Json.Linq.JObject rObj = null;
				EnumErrorCode code = EnumErrorCode.error;
				if (notTimeOut)
				{
					rObj = (Newtonsoft.Json.JsonConvert.DeserializeObject(result.Html) as Newtonsoft.Json.Linq.JObject);
				}
				if (rObj != null)
				{
					code = (EnumErrorCode)CheckData.Check_Int(rObj["code"]);
				}
				this.parentForm.InvokeOnUiThreadIfRequired(() =>
				{
					bool noCode = code == EnumErrorCode.success;
					if (noCode)
					{
						// Backslashes are escaped before quotes so the JSON fits in a
						// single-quoted script string; a'b becomes a\'b, and the reverse order
						// would double the added backslash.
						this.parentForm.ExecuteJavascript(Res.Setting.String52 + Newtonsoft.Json.JsonConvert.SerializeObject(rObj["data"], Newtonsoft.Json.Formatting.None).Replace("\\", "\\\\").Replace("'", "\\'") + "'}");
					}
					else
					{
						this.parentForm.ExecuteJavascript(Res.Public.String48 + Res.Setting.String52 + "'}");
					}
				});
			}
			catch (Exception ex)
			{
				LogHelper.Log(Res.Public.String48 + ex.ToString());
			}
		}
	}
}
