/*
 * Sends a role save request from the page to the server and reports the outcome back to the page.
 * Each method posts the page's JSON with auth, treats the save as done only on HTTP OK plus a
 * success warning code, then on the UI thread either calls the named JavaScript callback with the
 * returned Data or shows an alert.
 */
using System;
using System.Net;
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
		public void SaveRoleReg(string json, string callback)
		{
			try
			{
				var success = false;
				JObject jData = null;
				var RegURL = Config.ServerURL + "/api/Common/RoleType_Reg";
				// The page's JSON text is parsed before posting; malformed text throws into the
				// catch, so the page gets neither callback nor alert.
				var result = HttpModule.HttpPost_WithAuth(RegURL, JsonConvert.DeserializeObject(json));
				if (result.StatusCode == HttpStatusCode.OK)
				{
					jData = JsonConvert.DeserializeObject(result.Html) as JObject;
					if (jData != null)
					{
						// A body that is not a JSON object leaves success false, the same as a
						// non-OK status.
						var nWarnningID = (EnumErrorCode) CheckData.Check_Int(jData["nWarnningID"]);
						success = nWarnningID == EnumErrorCode.success;
					}
				}
				else
				{
					success = false;
				}

				parentForm.InvokeOnUiThreadIfRequired(()=>
				{
					if(success)
						parentForm.ExecuteJavascript(
							callback + "(" + JsonConvert.ToString(JsonConvert.SerializeObject(jData["Data"], Formatting.None), '\'') + ")");
					else
						parentForm.ExecuteJavascript("alert('" + Setting.String52 + "');");
				});
			}
			catch (Exception ex)
			{
				LogHelper.Log("SaveRoleReg error" + ex.ToString());
			}
		}

		/// <summary>
		/// Same flow as SaveRoleReg, posting to the RoleType_Update endpoint instead.
		/// </summary>
		public void SaveRoleUpdate(string json, string callback)
		{
			try
			{
				var success = false;
				JObject jData = null;
				var RegURL = Config.ServerURL + "/api/Common/RoleType_Update";
				var result = HttpModule.HttpPost_WithAuth(RegURL, JsonConvert.DeserializeObject(json));
				if (result.StatusCode == HttpStatusCode.OK)
				{
					jData = JsonConvert.DeserializeObject(result.Html) as JObject;
					if (jData != null)
					{
						var nWarnningID = (EnumErrorCode) CheckData.Check_Int(jData["nWarnningID"]);
						success = nWarnningID == EnumErrorCode.success;
					}
				}
				else
				{
					success = false;
				}

				parentForm.InvokeOnUiThreadIfRequired(()=>
				{
					if(success)
						parentForm.ExecuteJavascript(
							callback + "(" + JsonConvert.ToString(JsonConvert.SerializeObject(jData["Data"], Formatting.None), '\'') + ")");
					else
						parentForm.ExecuteJavascript("alert('" + Setting.String52 + "');");
				});
			}
			catch (Exception ex)
			{
				// Failures here are only logged; the page is not alerted.
				LogHelper.Log("SaveRoleUpdate error" + ex.ToString());
			}
		}
	}
}
