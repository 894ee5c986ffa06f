using System;
using System.Net;
using CefSharp.WinForms.Internals;
using LandaTix.Code.Common;
using LandaTix.Code.Enums;
using Newtonsoft.Json.Linq;

namespace LandaTix.Code.JSObjects.Main
{
	public partial class JSMain
	{
		/// <summary>
		/// 下载会话文件: the server exports what the page names, the file goes to the path picked in
		/// DownloadFile's dialog, and the page hears "1" saved, "2" data_error or "0" failed.
		/// </summary>
		private void SaveDownloadFile(string param, string fileName)
		{
			bool success = false;
			EnumErrorCode code = EnumErrorCode.error;
			try
			{
				HttpResult httpResult = HttpModule.HttpPost_WithAuth(Config.ServerURL + "/history/export", JObject.Parse(param));
				JObject job = null;
				if (httpResult.StatusCode == HttpStatusCode.OK)
				{
					job = JObject.Parse(httpResult.Html);
					code = (EnumErrorCode)CheckData.Check_Int(job["code"]);
				}
				if (code == EnumErrorCode.success)
				{
					string downloadUrl = string.Format("{0}/history/download?account_id={1}&sid={2}&filename={3}", Config.ServerURL, Config.AccountID, Config.SID, CheckData.Check_String(job["data"]["filename"]));
					success = DownLoadFile.DownloadFile(fileName, downloadUrl);
				}
			}
			catch (Exception ex)
			{
				LogHelper.Log("下载会话文件失败:" + ex.ToString());
			}
			string text = success ? "1" : (code == EnumErrorCode.data_error ? "2" : "0");
			parentForm.InvokeOnUiThreadIfRequired(() => parentForm.ExecuteJavascript("SessionFile_Callback('" + text + "');"));
		}
	}
}
