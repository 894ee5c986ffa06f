/*
 * Three page-callable handlers save a changed password, phone number or email by posting the
 * page's JSON to a matching server endpoint with authentication. Each reads the numeric code from
 * the server's JSON reply and then calls a same-named JavaScript function in the parent form's
 * page. That function gets 1 on success, or 0 plus a failure text. Script calls are marshalled
 * onto the UI thread, while the HTTP request runs on the calling thread.
 */
using System;
using System.Net;
using CefSharp;
using CefSharp.WinForms.Internals;
using LandaTix.Code.Common;
using LandaTix.Code.Enums;
using LandaTix.Forms;
using LandaTix.Res;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LandaTix.Code.JSObjects.Settings
{
	public partial class JSSettings
	{
		/// <summary>
		/// The code starts as error and stays so on a non-OK status or a body that is not a JSON
		/// object, so only an explicit success code reports 1.
		/// </summary>
		public void modifyPasswordSave(string param)
		{
			try
			{
				string empty = Config.ServerURL + "/user/password/modify/complete";
				// The param must parse as a JSON object; otherwise the cast throws and the page
				// gets no callback.
				HttpResult httpResult = HttpModule.HttpPost_WithAuth(empty, (JObject)JsonConvert.DeserializeObject(param));
				bool flag = httpResult.StatusCode == HttpStatusCode.OK;
				EnumErrorCode code = EnumErrorCode.error;
				bool flag2 = flag;
				if (flag2)
				{
					JObject jObject = JsonConvert.DeserializeObject(httpResult.Html) as JObject;
					bool flag3 = jObject != null;
					if (flag3)
					{
						// The server's code field is cast to EnumErrorCode, and only
						// EnumErrorCode.success counts as success.
						code = (EnumErrorCode)CheckData.Check_Int(jObject["code"]);
					}
				}
				this.parentForm.InvokeOnUiThreadIfRequired(delegate
				{
					bool flag4 = code == EnumErrorCode.success;
					if (flag4)
					{
						this.parentForm.ExecuteJavascript("modifyPasswordSave(1);");
					}
					else
					{
						// On failure the Setting.String7 text is passed as a second, double-quoted
						// script argument.
						this.parentForm.ExecuteJavascript("modifyPasswordSave(0,\"" + Setting.String7 + "\");");
					}
				});
			}
			catch (Exception ex)
			{
				// Exceptions are only logged.
				LogHelper.Log("JSSettings:modifyPasswordSave 错误:" + ex.ToString());
			}
		}

		/// <summary>
		/// Same flow as modifyPasswordSave against the phone endpoint, with the failure text taken
		/// from Setting.String3.
		/// </summary>
		public void modifyPhoneSave(string param)
		{
			try
			{
				string empty = Config.ServerURL + "/user/phone/modify/complete";
				HttpResult httpResult = HttpModule.HttpPost_WithAuth(empty, (JObject)JsonConvert.DeserializeObject(param));
				bool flag = httpResult.StatusCode == HttpStatusCode.OK;
				EnumErrorCode code = EnumErrorCode.error;
				bool flag2 = flag;
				if (flag2)
				{
					JObject jObject = JsonConvert.DeserializeObject(httpResult.Html) as JObject;
					bool flag3 = jObject != null;
					if (flag3)
					{
						code = (EnumErrorCode)CheckData.Check_Int(jObject["code"]);
					}
				}
				this.parentForm.InvokeOnUiThreadIfRequired(delegate
				{
					bool flag4 = code == EnumErrorCode.success;
					if (flag4)
					{
						this.parentForm.ExecuteJavascript("modifyPhoneSave(1);");
					}
					else
					{
						this.parentForm.ExecuteJavascript("modifyPhoneSave(0,\"" + Setting.String3 + "\");");
					}
				});
			}
			catch (Exception ex)
			{
				LogHelper.Log("JSSettings:modifyPhoneSave 错误:" + ex.ToString());
			}
		}

		/// <summary>
		/// Same flow against the email endpoint, sharing Setting.String7 with the password handler.
		/// </summary>
		public void modifyEmailSave(string param)
		{
			try
			{
				string empty = Config.ServerURL + "/user/email/modify/complete";
				HttpResult httpResult = HttpModule.HttpPost_WithAuth(empty, (JObject)JsonConvert.DeserializeObject(param));
				bool flag = httpResult.StatusCode == HttpStatusCode.OK;
				EnumErrorCode code = EnumErrorCode.error;
				bool flag2 = flag;
				if (flag2)
				{
					JObject jObject = JsonConvert.DeserializeObject(httpResult.Html) as JObject;
					bool flag3 = jObject != null;
					if (flag3)
					{
						code = (EnumErrorCode)CheckData.Check_Int(jObject["code"]);
					}
				}
				this.parentForm.InvokeOnUiThreadIfRequired(delegate
				{
					bool flag4 = code == EnumErrorCode.success;
					if (flag4)
					{
						this.parentForm.ExecuteJavascript("modifyEmailSave(1);");
					}
					else
					{
						this.parentForm.ExecuteJavascript("modifyEmailSave(0,\"" + Setting.String7 + "\");");
					}
				});
			}
			catch (Exception ex)
			{
				LogHelper.Log("JSSettings:modifyEmailSave 错误:" + ex.ToString());
			}
		}
	}
}
