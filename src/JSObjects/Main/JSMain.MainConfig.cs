/*
 * Each of the three methods sends a JSON request from the page to a server endpoint and reports
 * the result back to the browser page. The request body comes from the `param` string, and it is
 * posted with authentication on a thread-pool task. A numeric status read from the reply is mapped
 * to `EnumErrorCode`. The outcome is then handled on the form's UI thread: success runs the
 * JavaScript callback with no arguments, and other codes inject an alert script.
 */
using CefSharp;
using CefSharp.WinForms.Internals;
using LandaTix.Code.Common;
using LandaTix.Code.Enums;
using LandaTix.Res;
using Newtonsoft.Json.Linq;
using System;
using System.Net;
using System.Threading.Tasks;


namespace LandaTix.Code.JSObjects.Main
{
	public partial class JSMain
	{
		public void GetMainConfig(string param, IJavascriptCallback callback)
		{
			// The caller returns at once; the page learns the result only through the callback or
			// the injected script.
			Task.Run(() =>
			{
				try
				{
					string url = Config.ServerURL + "/get_main_config";
					HttpResult http = HttpModule.HttpPost_WithAuth(url, JObject.Parse(param));
					// Starting at error means a non-OK HTTP status is treated the same as a
					// failure code from the server.
					EnumErrorCode code = EnumErrorCode.error;
					if (http.StatusCode == HttpStatusCode.OK)
					{
						JObject json = JObject.Parse(http.Html);
						if (json != null)
						{
							code = (EnumErrorCode)CheckData.Check_Int(json[R.Get(11262)]);
						}
					}
					// Marshals to the form's UI thread before touching the callback or the
					// browser.
					parentForm.InvokeOnUiThreadIfRequired(() =>
					{
						if (code == EnumErrorCode.success)
						{
							callback.ExecuteAsync();
						}
						else
						{
							parentForm.ExecuteJavascript("(function(){alert('" + Setting.String52 + "')})();");
						}
					});

				}
				catch (Exception ex)
				{
					// Any exception, including a reply body that `JObject.Parse` rejects, is only
					// logged, so neither the callback nor the alert runs.
					LogHelper.Log(R.Get(159140) + ex.ToString());
				}
			});
		}

		public void GetMainInfo(string param, IJavascriptCallback callback)
		{
			Task.Run(() =>
			{
				try
				{
					string url = Config.ServerURL + R.Get(159202);
					HttpResult http = HttpModule.HttpPost_WithAuth(url, JObject.Parse(param));
					// Here the default matters: a non-OK status leaves `code` at error, which runs
					// the `R.Get(159330)` script; other non-success codes fall through to the
					// alert.
					EnumErrorCode code = EnumErrorCode.error;
					if (http.StatusCode == HttpStatusCode.OK)
					{
						JObject json = JObject.Parse(http.Html);
						if (json != null)
						{
							code = (EnumErrorCode)CheckData.Check_Int(json[R.Get(11262)]);
						}
					}
					parentForm.InvokeOnUiThreadIfRequired(() =>
					{
						if (code == EnumErrorCode.success)
						{
							callback.ExecuteAsync();
						}
						else if (code == EnumErrorCode.error)
						{
							parentForm.ExecuteJavascript(R.Get(159330));
						}
						else
						{
							parentForm.ExecuteJavascript("(function(){alert('" + Setting.String52 + "')})();");
						}
					});

				}
				catch (Exception ex)
				{
					LogHelper.Log(R.Get(159262) + ex.ToString());
				}
			});
		}

		public void GetMainData(string param, IJavascriptCallback callback)
		{
			Task.Run(() =>
			{
				try
				{
					string url = Config.ServerURL + R.Get(159412);
					HttpResult http = HttpModule.HttpPost_WithAuth(url, JObject.Parse(param));
					EnumErrorCode code = EnumErrorCode.error;
					if (http.StatusCode == HttpStatusCode.OK)
					{
						JObject json = JObject.Parse(http.Html);
						if (json != null)
						{
							code = (EnumErrorCode)CheckData.Check_Int(json[R.Get(11262)]);
						}
					}
					parentForm.InvokeOnUiThreadIfRequired(() =>
					{
						if (code == EnumErrorCode.success)
						{
							callback.ExecuteAsync();
						}
						else
						{
							parentForm.ExecuteJavascript("(function(){alert('" + Setting.String52 + "')})();");
						}
					});

				}
				catch (Exception ex)
				{
					// This uses the same log prefix as `GetMainInfo`, so the two cannot be told
					// apart in the log by prefix alone.
					LogHelper.Log(R.Get(159262) + ex.ToString());
				}
			});
		}
	}
}
