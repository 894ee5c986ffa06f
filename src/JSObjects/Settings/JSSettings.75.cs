using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using LandaTix.Res;
using System.Windows.Forms;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using System.Net;
using CefSharp;
using CefSharp.WinForms;
using CefSharp.WinForms.Internals;

using LandaTix.Code.Common;
using LandaTix.Code.Data;
using LandaTix.Code.Enums;
using LandaTix.Forms;
using MiChatClient.UI;

namespace LandaTix.Code.JSObjects.Settings
{
	public partial class JSSettings
	{
		#region GetSystemSettings 获取用户系统设置信息

		//获取用户系统设置信息
		public void GetSystemSettings(string json, string callback)
		{
			Task.Factory.StartNew(() =>
			{
				try
				{
					string sUrl = Config.ServerURL + Std.String120688;
					HttpResult httpResult = HttpModule.HttpPost_WithAuth(sUrl, JsonConvert.DeserializeObject(json));
					bool success = false;
					JObject jData = null;
					if (httpResult.StatusCode == HttpStatusCode.OK)
					{
						jData = JsonConvert.DeserializeObject(httpResult.Html) as JObject;
						if (jData != null)
						{
							EnumErrorCode errorCode = (EnumErrorCode)CheckData.Check_Int(jData[Std.String11262]);
							if (errorCode == EnumErrorCode.success)
							{
								success = true;
							}
						}
					}

					// ExecuteJavascript is marshalled to the UI thread.
					parentForm.InvokeOnUiThreadIfRequired(() =>
					{
						if (success)
						{
							// jData is non-null only when success is true.
							parentForm.ExecuteJavascript(callback + Std.String9778 + JsonConvert.SerializeObject(jData[Std.String11286], Formatting.None) + Std.String9840);
						}
						else
						{
							parentForm.ExecuteJavascript(Std.String102950 + Setting.String52 + Std.String19316);
						}
					});
				}
				catch (Exception ex)
				{
					LogHelper.Log(Std.String120510 + ex.ToString());
				}
			});
		}
		#endregion

		#region SaveSystemSettings 保存系统设置信息

		//保存系统设置信息
		public void SaveSystemSettings(string jsarray, IJavascriptCallback callback)
		{
			// Runs off the UI thread; an exception is only logged, and the page's callback is then
			// never invoked.
			Task.Factory.StartNew(() =>
			{
				try
				{
					// A literal null array ends here without notifying the page.
					JArray subKeys = JsonConvert.DeserializeObject<JArray>(jsarray);
					if (subKeys == null)
					{
						return;
					}

					string key = string.Empty;
					string value = string.Empty;

					string errorMessage = string.Empty;
					bool success = true;

					// Each element must be a JSON object, or the cast throws and the save is
					// abandoned.
					foreach (JObject myitem in subKeys)
					{
						key = CheckData.Check_String(myitem[Std.String106404]);
						value = CheckData.Check_String(myitem[Std.String106426]);

						// The value field must itself hold a JSON array encoded as a string.
						JArray jitems = JsonConvert.DeserializeObject<JArray>(value);

						foreach (JToken jitem in jitems)
						{
							if (!string.IsNullOrEmpty(errorMessage))
							{
								success = false;
								break;
							}
						}

						if (!string.IsNullOrEmpty(errorMessage))
						{
							success = false;
							break;
						}
					}

					if (success)
					{
						HttpResult httpResult = SaveSystemSettings(subKeys.ToObject<List<object>>());
						JObject resultData = null;
						// Starts as error, so a non-OK status or a body that is not an object is
						// reported as a failure.
						EnumErrorCode code = EnumErrorCode.error;
						if (httpResult.StatusCode == HttpStatusCode.OK)
						{
							resultData = JsonConvert.DeserializeObject(httpResult.Html) as JObject;
							if (resultData != null)
							{
								code = (EnumErrorCode)CheckData.Check_Int(resultData[Std.String11262]);
							}
						}

						parentForm.InvokeOnUiThreadIfRequired(() =>
						{
							if (code != EnumErrorCode.success)
							{
								parentForm.ExecuteJavascript(Std.String102950 + Public.String33 + Std.String19316);
							}
							// The callback always gets the original array and the code, even after
							// the failure message is shown.
							callback.ExecuteAsync(jsarray, code);
						});
					}
					else
					{
						parentForm.InvokeOnUiThreadIfRequired(() =>
						{
							parentForm.ExecuteJavascript(Std.String102950 + errorMessage + Std.String19316);
						});
					}
				}
				catch (Exception ex)
				{
					LogHelper.Log(Std.String120754 + ex.ToString());
				}
			});
		}
		#endregion

	}
}
