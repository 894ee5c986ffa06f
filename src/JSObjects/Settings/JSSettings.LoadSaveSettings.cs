/*
 * Loads and saves system settings on behalf of the browser page. Each request object holds its
 * owning JSSettings and a JavaScript callback. Its Run makes the blocking HTTP call through the
 * owner, fills a result object and queues that result's Notify onto the UI thread via the owner's
 * parentForm. Notify then runs a message script in the page, calls the callback, or both.
 * Exceptions inside Run are only logged.
 */
using System;
using System.Collections.Generic;
using CefSharp;
using CefSharp.WinForms.Internals;
using LandaTix.Code.Common;
using LandaTix.Code.Enums;
using LandaTix.Code.Models;
using LandaTix.Res;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LandaTix.Code.JSObjects.Settings
{
	public partial class JSSettings
	{
		/// <summary>
		/// Each of these 21 ids is turned into text by SettingsString and sent as one
		/// SystemSettingParam, so the load request's items follow this array's order.
		/// </summary>
		private static readonly int[] LoadSettingsOps = new int[]
		{
			150490, 150520, 150556, 150580, 150612, 150632, 150664,
			150692, 150728, 150760, 150788, 150824, 150848, 150868,
			150896, 150928, 150958, 150988, 151020, 151040, 151072
		};

		/// <summary>
		/// Every key, message fragment and log prefix in this file is resolved from a numeric id
		/// here.
		/// </summary>
		private static string SettingsString(int id)
		{
			return btFy13pd5uf4WC4h18.kgbOBx7BanbFa22Hp9.ol99ukmDA(id);
		}

		private sealed class SaveSettingsRequest
		{
			public string jsarray;
			public JSSettings owner;
			public IJavascriptCallback callback;

			internal void Run()
			{
				try
				{
					SaveSettingsResult result = new SaveSettingsResult();
					result.request = this;
					// If the text deserializes to null, Run ends at the next check, so neither
					// Notify nor the callback runs.
					JArray settings = JsonConvert.DeserializeObject<JArray>(jsarray);
					if (settings == null)
					{
						return;
					}
					HttpResult httpResult = owner.SaveSystemSettings(settings.ToObject<List<object>>());
					// The code stays error unless a 200 response parses to a JSON object;
					// otherwise its integer code field is cast to EnumErrorCode.
					result.code = EnumErrorCode.error;
					if (httpResult.StatusCode == System.Net.HttpStatusCode.OK)
					{
						JObject response = JsonConvert.DeserializeObject(httpResult.Html) as JObject;
						if (response != null)
						{
							result.code = (EnumErrorCode)CheckData.Check_Int(response[SettingsString(11262)]);
						}
					}
					// Notify touches the form and the JavaScript callback, so it must run on the
					// UI thread.
					owner.parentForm.InvokeOnUiThreadIfRequired(result.Notify);
				}
				catch (Exception ex)
				{
					// Any exception, such as malformed jsarray JSON, is logged and no notification
					// is sent.
					LogHelper.Log(SettingsString(150406) + ex.ToString());
				}
			}
		}

		private sealed class SaveSettingsResult
		{
			public EnumErrorCode code;
			public SaveSettingsRequest request;

			internal void Notify()
			{
				if (code != EnumErrorCode.success)
				{
					request.owner.parentForm.ExecuteJavascript(SettingsString(102950) + Public.String33 + SettingsString(19316));
				}
				else
				{
					request.owner.parentForm.ExecuteJavascript(SettingsString(103900) + Public.String34 + SettingsString(19316));
				}
				// The callback always receives the original array text plus the numeric code,
				// whether the save succeeded or failed.
				request.callback.ExecuteAsync(request.jsarray, (int)code);
			}
		}

		private sealed class LoadSettingsRequest
		{
			public JSSettings owner;
			public IJavascriptCallback callback;

			internal void Run()
			{
				try
				{
					LoadSettingsResult result = new LoadSettingsResult();
					result.request = this;
					result.data = new JObject();
					List<object> ops = new List<object>();
					foreach (int op in LoadSettingsOps)
					{
						ops.Add(new SystemSettingParam<string>(SettingsString(op)));
					}
					HttpResult httpResult = owner.GetSystemSettingsByOp(ops);
					result.code = EnumErrorCode.error;
					if (httpResult.StatusCode == System.Net.HttpStatusCode.OK)
					{
						JObject response = JsonConvert.DeserializeObject(httpResult.Html) as JObject;
						if (response != null)
						{
							result.code = (EnumErrorCode)CheckData.Check_Int(response[SettingsString(11262)]);
							if (result.code == EnumErrorCode.success)
							{
								JToken responseData = response[SettingsString(11286)];
								// A missing list is stored as an explicit null so the key still
								// appears in the JSON sent back.
								if (responseData[SettingsString(104744)] != null)
								{
									List<ParamItem> paramItems = responseData[SettingsString(104744)].ToObject<List<ParamItem>>();
									result.data[SettingsString(104744)] = Consts.ParamsToJObject(paramItems);
								}
								else
								{
									result.data[SettingsString(104744)] = null;
								}
								result.data[SettingsString(147036)] = responseData[SettingsString(147036)];
							}
						}
					}
					owner.parentForm.InvokeOnUiThreadIfRequired(result.Notify);
				}
				catch (Exception ex)
				{
					LogHelper.Log(SettingsString(151092) + ex.ToString());
				}
			}
		}

		private sealed class LoadSettingsResult
		{
			public EnumErrorCode code;
			public JObject data;
			public LoadSettingsRequest request;

			internal void Notify()
			{
				// Only success reaches the callback, with data serialized without indentation;
				// failure shows a message and leaves the callback uncalled.
				if (code == EnumErrorCode.success)
				{
					request.callback.ExecuteAsync(JsonConvert.SerializeObject(data, Newtonsoft.Json.Formatting.None));
				}
				else
				{
					request.owner.parentForm.ExecuteJavascript(SettingsString(102950) + Public.String48 + SettingsString(19316));
				}
			}
		}

		private sealed partial class OpRequest
		{
			public string op;
			public JSSettings owner;
			public int accessway;
			public IJavascriptCallback callback;
		}
	}
}
