/*
 * Sends mute-setting requests from page script to the server and reports the outcome back to the
 * page. Each method takes request JSON and a callback name, and works on a background task. It
 * posts the request with authentication and treats the call as successful only on HTTP OK plus a
 * success error code in the response. It then switches to the UI thread to run either the callback
 * with the response's data field or an error script carrying a localized message.
 */
using System;
using System.Threading.Tasks;
using LandaTix.Code.JSObjects;
using LandaTix.Forms;
using System.Windows.Forms;
using CefSharp.WinForms.Internals;
using LandaTix.Code.Common;
using LandaTix.Code.Enums;
using CefSharp;
using System.Net;
using Newtonsoft.Json.Linq;
using CC = LandaTix.Code.Common.CheckData;
using Newtonsoft.Json;

namespace LandaTix.Code.JSObjects.Settings
{
	public partial class JSSettings
	{
		/// <summary>
		/// Returns at once, and the result reaches the page only through script run later.
		/// </summary>
		public void SetMute(string json, string callback)
		{
			Task.Run(() =>
			{
				try
				{
					string url = Config.ServerURL + "[str:123282]";
					HttpResult result = HttpModule.HttpPost_WithAuth(url, JsonConvert.DeserializeObject(json));
					bool success = false;
					JObject jData = null;
					if (result.StatusCode == HttpStatusCode.OK)
					{
						jData = JsonConvert.DeserializeObject(result.Html) as JObject;
						if (jData != null)
						{
							// A missing or non-numeric code is converted by the same helper, so it
							// only counts as success if that helper's result matches.
							EnumErrorCode code = (EnumErrorCode)CC.Check_Int(jData["[str:11262]"]);
							if (code == EnumErrorCode.success)
							{
								success = true;
							}
						}
					}
					parentForm.InvokeOnUiThreadIfRequired(() =>
					{
						if (success)
						{
							// success implies jData is non-null, so indexing it here does not
							// throw.
							parentForm.ExecuteJavascript(callback + "[str:9778]" + JsonConvert.SerializeObject(jData["[str:11286]"], Formatting.None) + "[str:9840]");
						}
						else
						{
							parentForm.ExecuteJavascript("[str:102950]" + Res.Setting.String52 + "[str:19316]");
						}
					});
				}
				catch (Exception ex)
				{
					// Exceptions raised before the UI dispatch are only logged, and neither script
					// runs, so the page gets no reply.
					LogHelper.Log("[str:123370]" + ex.ToString());
				}
			});
		}

		public void QueryMute(string json, string callback)
		{
			Task.Run(() =>
			{
				try
				{
					JObject request = JsonConvert.DeserializeObject<JObject>(json);
					// A request that deserializes to null ends the task silently with no callback.
					if (request == null)
					{
						return;
					}
					int page = CC.Check_Int(request["[str:49962]"]);
					int size = CC.Check_Int(request["[str:40020]"]);
					string url = Config.ServerURL + "[str:123438]";
					HttpResult result = HttpModule.HttpPost_WithAuth(url, JsonConvert.DeserializeObject(json));
					bool success = false;
					JObject jData = null;
					if (result.StatusCode == HttpStatusCode.OK)
					{
						jData = JsonConvert.DeserializeObject(result.Html) as JObject;
						if (jData != null)
						{
							EnumErrorCode code = (EnumErrorCode)CC.Check_Int(jData["[str:11262]"]);
							if (code == EnumErrorCode.success)
							{
								success = true;
							}
						}
					}
					parentForm.InvokeOnUiThreadIfRequired(() =>
					{
						if (success)
						{
							// The request's page and size are copied into the returned data so the
							// callback receives the paging it asked for.
							jData["[str:11286]"]["[str:49962]"] = page;
							jData["[str:11286]"]["[str:40020]"] = size;
							parentForm.ExecuteJavascript(callback + "[str:9778]" + JsonConvert.SerializeObject(jData["[str:11286]"], Formatting.None) + "[str:9840]");
						}
						else
						{
							parentForm.ExecuteJavascript("[str:102950]" + Res.Setting.String1 + "[str:19316]");
						}
					});
				}
				catch (Exception ex)
				{
					LogHelper.Log("[str:123512]" + ex.ToString());
				}
			});
		}
	}
}
