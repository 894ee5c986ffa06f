/*
 * Sends settings requests to server endpoints and shows the outcome in the settings page. Each
 * request class posts its JSON `param` with authentication, creates its paired result object and
 * marks that result as failed. Only a 200 response whose body parses as a JSON object replaces
 * that with the code read from the body. The result's report method is then dispatched to the
 * owning form's UI thread, where it runs a script on the form or invokes a JavaScript callback. If
 * any step throws, the exception is logged and nothing is reported.
 */
using CefSharp;
using CefSharp.WinForms.Internals;
using LandaTix.Code;
using LandaTix.Code.Common;
using LandaTix.Code.Enums;
using LandaTix.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Net;

namespace LandaTix.Code.JSObjects.Settings
{
	public partial class JSSettings
	{
		private sealed partial class SaveCallbackResult
		{
			/// <summary>
			/// Runs one of two scripts on the form depending on whether `code` is success, then
			/// invokes the stored callback with `request.jsarray` in both cases, so the page is
			/// always answered.
			/// </summary>
			internal void ShowResult()
			{
				if (code != EnumErrorCode.success)
				{
					((FSettings)request.owner.parentForm).ExecuteJavascript(Text(102950) + LandaTix.Res.Public.String33 + Text(19316));
				}
				else
				{
					((FSettings)request.owner.parentForm).ExecuteJavascript(Text(102950) + LandaTix.Res.Public.String34 + Text(19316));
				}
				request.callback.ExecuteAsync(new object[]
				{
					request.jsarray
				});
			}

			private static string Text(int id)
			{
				// Resolves a UI or request string by numeric id; each nested class keeps its own
				// copy of this lookup.
				return (string)btFy13pd5uf4WC4h18.kgbOBx7BanbFa22Hp9.ol99ukmDA(id);
			}
		}

		private sealed class BatchSendPost
		{
			public string param;

			public JSSettings owner;

			/// <summary>
			/// Makes a synchronous HTTP call, then hands the result to the form's UI thread; if
			/// already on that thread, `Report` runs immediately.
			/// </summary>
			internal void Run()
			{
				try
				{
					PostResult result = new PostResult();
					result.owner = this;
					string url = Config.ServerURL + Text(108140);
					HttpResult response = HttpModule.HttpPost_WithAuth(url, JsonConvert.DeserializeObject(param));
					// Starts as error, so a non-200 status or a body that is not a JSON object
					// (the `as` cast yields null) still gets reported as a failure.
					result.code = EnumErrorCode.error;
					JObject json = null;
					if (response.StatusCode == HttpStatusCode.OK)
					{
						json = JsonConvert.DeserializeObject(response.Html) as JObject;
						if (json != null)
						{
							result.code = (EnumErrorCode)CheckData.Check_Int(json[Text(11262)]);
						}
					}
					// `Report` reaches the form through `result.owner.owner`, which is why `owner`
					// was set on the result above.
					ControlExtensions.InvokeOnUiThreadIfRequired((System.Windows.Forms.Control)owner.parentForm, new Action(result.Report));
				}
				catch (Exception ex)
				{
					// No report is scheduled after an exception, so the page shows no message for
					// this request.
					LogHelper.Log(Text(108204) + ex.ToString());
				}
			}

			private static string Text(int id)
			{
				return (string)btFy13pd5uf4WC4h18.kgbOBx7BanbFa22Hp9.ol99ukmDA(id);
			}
		}

		private sealed class PostResult
		{
			public EnumErrorCode code;

			public JSSettings.BatchSendPost owner;

			internal void Report()
			{
				FSettings form = (FSettings)owner.owner.parentForm;
				// Distinguishes three outcomes: success, the dedicated no-data code, and every
				// other code, including the error default.
				if (code == EnumErrorCode.success)
				{
					form.ExecuteJavascript(Text(108062));
				}
				else if (code == EnumErrorCode.batchsend_no_data)
				{
					form.ExecuteJavascript(Text(102950) + LandaTix.Res.Public.String47 + Text(108128));
				}
				else
				{
					form.ExecuteJavascript(Text(102950) + LandaTix.Res.Setting.String52 + Text(19316));
				}
			}

			private static string Text(int id)
			{
				return (string)btFy13pd5uf4WC4h18.kgbOBx7BanbFa22Hp9.ol99ukmDA(id);
			}
		}

		private sealed class LoadPost
		{
			public string param;

			public JSSettings owner;

			public IJavascriptCallback jscb;

			internal void Run()
			{
				try
				{
					LoadResult result = new LoadResult();
					result.owner = this;
					string url = Config.ServerURL + Text(108260);
					HttpResult response = HttpModule.HttpPost_WithAuth(url, JsonConvert.DeserializeObject(param));
					result.code = EnumErrorCode.error;
					// Stays null on failure; `Report` reads `jData` only when the code is success,
					// and success can only come from a parsed object.
					result.jData = null;
					if (response.StatusCode == HttpStatusCode.OK)
					{
						result.jData = JsonConvert.DeserializeObject(response.Html) as JObject;
						if (result.jData != null)
						{
							result.code = (EnumErrorCode)CheckData.Check_Int(result.jData[Text(11262)]);
						}
					}
					ControlExtensions.InvokeOnUiThreadIfRequired((System.Windows.Forms.Control)owner.parentForm, new Action(result.Report));
				}
				catch (Exception ex)
				{
					LogHelper.Log(Text(108320) + ex.ToString());
				}
			}

			private static string Text(int id)
			{
				return (string)btFy13pd5uf4WC4h18.kgbOBx7BanbFa22Hp9.ol99ukmDA(id);
			}
		}

		private sealed class LoadResult
		{
			public EnumErrorCode code;

			public JObject jData;

			public JSSettings.LoadPost owner;

			internal void Report()
			{
				if (code == EnumErrorCode.success)
				{
					// Passes one property of the response to the callback as compact JSON text; on
					// failure the callback is never invoked and an error script runs instead.
					owner.jscb.ExecuteAsync(new object[]
					{
						JsonConvert.SerializeObject(jData[Text(11286)], Formatting.None)
					});
				}
				else
				{
					((FSettings)owner.owner.parentForm).ExecuteJavascript(Text(102950) + LandaTix.Res.Setting.String1 + Text(19316));
				}
			}

			private static string Text(int id)
			{
				return (string)btFy13pd5uf4WC4h18.kgbOBx7BanbFa22Hp9.ol99ukmDA(id);
			}
		}

		private sealed partial class CallbackPost
		{
			public string param;

			public JSSettings owner;

			public IJavascriptCallback jscb;

			internal void Run()
			{
				try
				{
					JSSettings.CallbackPostResult result = new JSSettings.CallbackPostResult();
					result.request = this;
					// Follows the same post, parse and dispatch sequence as the other request
					// classes, through different helper calls.
					string url = (string)Concat(Config.ServerURL, wSvUcxs1Yv0iyEBf8X5y(108372));
					HttpResult response = HttpModule.HttpPost_WithAuth(url, Deserialize(param));
					result.code = EnumErrorCode.error;
					if (GetStatusCode(response) == HttpStatusCode.OK)
					{
						JObject json = Deserialize(GetHtml(response)) as JObject;
						if (json != null)
						{
							result.code = (EnumErrorCode)ToInt(GetValue(json, wSvUcxs1Yv0iyEBf8X5y(11262)));
						}
					}
					// `ShowResult` uses `result.request`, set above, to reach both the form and
					// the callback.
					InvokeOnUiThread(owner.parentForm, new Action(result.ShowResult));
				}
				catch (Exception ex)
				{
					Log(Concat(wSvUcxs1Yv0iyEBf8X5y(108432), ex.ToString()));
				}
			}
		}
	}
}
