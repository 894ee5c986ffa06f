/*
 * Bridges page JavaScript calls to the server and the desktop. The two logout methods post the
 * JSON parameter with authorization to the server's LoginOut endpoint on a background task. They
 * then return to the UI thread to either pass the response's data field to the JavaScript callback
 * or show a warning tip. The download method shows a save dialog on the UI thread, names the file
 * from two parameter fields, and hands the chosen path to SaveDownloadFile on a background task.
 */
using CefSharp;
using CefSharp.Internals;
using CefSharp.WinForms.Internals;
using LandaTix.Code.Common;
using LandaTix.Code.Enums;
using LandaTix.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Net;
using System.Threading.Tasks;
using System.Web;
using System.Windows.Forms;

namespace LandaTix.Code.JSObjects.Main
{
	public partial class JSMain
	{
		public void LoginOut(string param, IJavascriptCallback callback)
		{
			// Runs the blocking HTTP post on a thread-pool task, so the method returns before the
			// request finishes.
			Task.Run(() =>
			{
				try
				{
					string weburl = Config.ServerURL + "//login/LoginOut";
					HttpResult result = HttpModule.HttpPost_WithAuth(weburl, JObject.Parse(param));
					// Starting at error sends any non-OK status or missing code to the warning
					// branch.
					EnumErrorCode code = EnumErrorCode.error;
					JObject jData = null;
					if (result.StatusCode == System.Net.HttpStatusCode.OK)
					{
						jData = (JObject)JObject.Parse(result.Html);
						if (null != jData)
						{
							code = (EnumErrorCode)CheckData.Check_Int(jData["code"]);
						}
					}
					// jData is non-null whenever code is success, since success is only set after
					// a parsed response.
					parentForm.InvokeOnUiThreadIfRequired(() => {
						bool isTrue = code == EnumErrorCode.success;
						if (isTrue)
						{
							callback.ExecuteAsync(JsonConvert.SerializeObject(jData["data"], Formatting.None));
						}
						else
						{
							parentForm.ExecuteJavascript($"tip({EnumErrorCode.warn.GetHashCode()},{Res.Public.String48})");
						}
					});
				}
				catch (Exception ex)
				{
					// A failed post or parse is only logged, and the callback is never invoked.
					LogHelper.Log(Res.Main.String29 + ex.ToString());
				}
			});
		}
		public void LoginOut_NoCallback(string param, IJavascriptCallback callback)
		{
			// Follows the same post, check and reply path as LoginOut.
			Task.Run(() =>
			{
				try
				{
					string weburl = Config.ServerURL + "//login/LoginOut";
					HttpResult result = HttpModule.HttpPost_WithAuth(weburl, JObject.Parse(param));
					EnumErrorCode code = EnumErrorCode.error;
					JObject jData = null;
					if (result.StatusCode == System.Net.HttpStatusCode.OK)
					{
						jData = (JObject)JObject.Parse(result.Html);

						if (null != jData)
						{
							code = (EnumErrorCode)CheckData.Check_Int(jData["code"]);
						}
					}
					parentForm.InvokeOnUiThreadIfRequired(() =>
					{
						bool isTrue = code == EnumErrorCode.success;
						if (isTrue)
						{
							callback.ExecuteAsync(JsonConvert.SerializeObject(jData["data"], Formatting.None));
						}
						else
						{
							parentForm.ExecuteJavascript($"tip({EnumErrorCode.warn.GetHashCode()},{Res.Public.String48})");
						}
					});
				}
				catch (Exception ex)
				{
					LogHelper.Log(Res.Main.String29 + ex.ToString());
				}
			});
		}
		public void DownloadFile(string param, IJavascriptCallback callback)
		{
			try
			{
				// The dialog is created and shown on the UI thread, so parsing and naming happen
				// inside this delegate.
				parentForm.InvokeOnUiThreadIfRequired(() =>
				{
					var sfd = new SaveFileDialog();
					JObject jParam = (JObject)JObject.Parse(param);
					sfd.Filter = Res.Public.String49;
					string[] fileText =
					{
						Res.Main.String68,
						CheckData.Check_String(jParam[Res.Main.String71]),
						Res.Main.String72,
						CheckData.Check_String(jParam[Res.Main.String73]),
						Res.Main.String74
					};
					// Joins three resource strings alternating with the two parameter values:
					// prefix, value, middle, value, suffix.
					sfd.FileName = string.Concat(fileText);
					if (sfd.ShowDialog() == DialogResult.OK)
					{
						parentForm.ExecuteJavascript(Res.Main.String67);
						// Saving runs on a background task, so the UI thread is released right
						// after the page script runs.
						Task.Run(() => SaveDownloadFile(param, sfd.FileName));
					}
				});
			}
			catch (Exception ex)
			{

			}
		}
	}
}
