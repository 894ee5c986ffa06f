/*
 * Posts the caller's JSON parameters to the server's settings endpoints with authentication, reads
 * a numeric code from the JSON reply, and reports the outcome back to the page on the UI thread.
 * On success the page callback receives the reply's info field for a read, or no arguments for a
 * save; otherwise an error toast runs in the page.
 */
using CefSharp;
using ICSharpCode.SharpZipLib.Zip;
using LandaTix.Code.Common;
using LandaTix.Code.Enums;
using LandaTix.Forms;
using LandaTix.Res;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Drawing.Imaging;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;
using CefSharp.WinForms.Internals;

namespace LandaTix.Code.JSObjects.Settings
{
    public partial class JSSettings
    {
		public void GetSetting(string param, IJavascriptCallback callback)
		{
			try
			{
				string url = Config.ServerURL + "/settings/getsetting";
				HttpResult result = HttpModule.HttpPost_WithAuth(url, param);
				EnumErrorCode code = EnumErrorCode.error;
				JObject jData = null;
				// A non-200 status leaves jData null and code at error, so the error toast is
				// shown.
				bool isOk = result.StatusCode == HttpStatusCode.OK;
				if (isOk)
				{
					jData = (JObject)JObject.Parse(result.Html);
				}
				if (jData != null)
				{
					code = (EnumErrorCode)CheckData.Check_Int(jData["code"]);
				}
				// Callback and script calls are marshalled onto the form's UI thread.
				parentForm.InvokeOnUiThreadIfRequired(() =>{
					if (code == EnumErrorCode.success)
					{
						callback.ExecuteAsync(JsonConvert.SerializeObject(jData["info"], Formatting.None));
						return;
					}
					parentForm.ExecuteJavascript(String.Format("msgError('{0}!{1}', 3000)", Setting.String1,Setting.String7));
				});
			}
			catch (Exception ex)
			{
				// A reply that fails to parse as a JSON object lands here, so the callback is
				// never invoked.
				LogHelper.Log(Setting.String9 + ex.ToString());
			}
		}
		
		public void SaveSetting(string param, IJavascriptCallback callback)
		{
			try
			{
				string url = Config.ServerURL + "/settings/savesetting";
				HttpResult result = HttpModule.HttpPost_WithAuth(url, param);
				EnumErrorCode code = EnumErrorCode.error;
				bool isOk = result.StatusCode == HttpStatusCode.OK;
				if (isOk)
				{
					JObject jData = (JObject)JObject.Parse(result.Html);
					if (jData != null)
					{
						code = (EnumErrorCode)CheckData.Check_Int(jData["code"]);
					}
				}
				parentForm.InvokeOnUiThreadIfRequired(() =>{
					if (code == EnumErrorCode.success)
					{
						// An empty array invokes the callback with no values.
						callback.ExecuteAsync(new object[0]);
					}else{
						parentForm.ExecuteJavascript(String.Format("msgError('{0}!{1}', 3000)", Setting.String1,Setting.String3));
					}
				});
			}
			catch (Exception ex)
			{
				LogHelper.Log(Setting.String9 + ex.ToString());
			}
		}
		
	}
}
