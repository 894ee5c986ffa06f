/*
 * Loads system settings over HTTP on a background task and returns them to page script through a
 * CefSharp callback. Each method builds a parameter list and calls a same-named overload. Only
 * when the HTTP status is OK and the JSON status_code maps to success are the returned params
 * converted via Consts.ParamsToJObject. Results go back on the UI thread through parentForm.
 * Exceptions are only logged, and then no callback runs.
 */
using CefSharp;
using CefSharp.WinForms.Internals;
using LandaTix.Code;
using LandaTix.Code.Common;
using LandaTix.Code.Enums;
using LandaTix.Code.Models;
using LandaTix.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;

namespace LandaTix.Code.JSObjects.Settings
{
	public partial class JSSettings
	{
		public void GetSystemSettingsByOp(string op, IJavascriptCallback callback)
		{
			// The method returns before the request finishes, so results reach the caller only
			// through the callback.
			Task.Run(delegate
			{
				try
				{
					JObject data = new JObject();
					List<object> list = new List<object>();
					// The same op value is sent under the op, userid and client keys.
					list.Add(new KeyValueParam<string, string>("op", op));
					list.Add(new KeyValueParam<string, string>("userid", op));
					list.Add(new KeyValueParam<string, string>("client", op));
					HttpResult httpResult = this.GetSystemSettingsByOp(list);
					JObject result = null;
					EnumErrorCode code = EnumErrorCode.error;
					if (httpResult.StatusCode == HttpStatusCode.OK)
					{
						result = JsonConvert.DeserializeObject(httpResult.Html) as JObject;
						if (result != null)
						{
							code = (EnumErrorCode)CheckData.Check_Int(result["status_code"]);
							if (code == EnumErrorCode.success)
							{
								List<ParamItem> items = result["data"].ToObject<List<ParamItem>>();
								data["params"] = Consts.ParamsToJObject(items);
								data["current_op"] = op;
							}
						}
					}
					// This callback runs on every outcome that does not throw; after a failed
					// request or a non-success code it receives the empty data object, without
					// params or current_op.
					this.parentForm.InvokeOnUiThreadIfRequired(delegate
					{
						callback.ExecuteAsync(new object[]
						{
							data.ToStringNullToEmpty()
						});
					});
				}
				catch (Exception exception)
				{
					LogHelper.Log("GetSystemSettingsByOp" + exception.ToString());
				}
			});
		}

		public void GetSystemSettings(IJavascriptCallback callback)
		{
			Task.Run(delegate
			{
				try
				{
					JObject data = new JObject();
					List<object> list = new List<object>();
					list.Add(new SettingParam<string>("op"));
					list.Add(new SettingParam<string>("userid"));
					list.Add(new SettingParam<string>("client"));
					HttpResult httpResult = this.GetSystemSettings(list);
					JObject result = null;
					EnumErrorCode code = EnumErrorCode.error;
					if (httpResult.StatusCode == HttpStatusCode.OK)
					{
						result = JsonConvert.DeserializeObject(httpResult.Html) as JObject;
						if (result != null)
						{
							code = (EnumErrorCode)CheckData.Check_Int(result["status_code"]);
							if (code == EnumErrorCode.success)
							{
								if (result["data"]["params"] != null)
								{
									List<ParamItem> items = result["data"]["params"].ToObject<List<ParamItem>>();
									data["params"] = Consts.ParamsToJObject(items);
								}
								else
								{
									// Assigning null stores a JSON null, so the params key still
									// appears in the serialized output.
									data["params"] = null;
								}
								data["groups"] = result["data"]["groups"];
							}
						}
					}
					this.parentForm.InvokeOnUiThreadIfRequired(delegate
					{
						// Only a success code reaches the page callback; any other code shows a
						// warning from a resource string and the callback is not invoked.
						if (code == EnumErrorCode.success)
						{
							callback.ExecuteAsync(new object[]
							{
								JsonConvert.SerializeObject(data, Formatting.None)
							});
						}
						else
						{
							this.parentForm.ExecuteJavascript("Public.ShowReturnValue(" + JsonConvert.SerializeObject(Res.Public.String48) + ",\"msg_warn\");");
						}
					});
				}
				catch (Exception exception)
				{
					LogHelper.Log("GetSystemSettings" + exception.ToString());
				}
			});
		}
	}
}
