/*
 * GetSystemSettings fetches the user's system settings on a worker task. It posts the page's JSON
 * to an endpoint whose path comes from a resource string. The reply counts as success only when it
 * is a JSON object whose resource-named code field equals success. On the UI thread it then runs
 * either a script built around the callback name and the reply's data member, or an error script
 * built from resources. The method returns before the request finishes, and exceptions are only
 * logged.
 */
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

namespace LandaTix.Code.JSObjects.Settings
{
	public partial class JSSettings
	{
		#region GetSystemSettings 获取用户系统设置信息

		//获取用户系统设置信息
		public void GetSystemSettings(string json, string callback)
		{
			// The task is neither awaited nor stored, so callers cannot wait for it and see its
			// completion only through the scripts it runs.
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
						// A body that is not a JSON object becomes null through the as cast and
						// leads to the error script.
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
		#endregion

	}
}
