/*
 * Runs two background jobs started from the page's script layer and reports each outcome back by
 * executing a JavaScript callback on the main form. The session-file download posts the request's
 * parameters to the server, reads a result code from the JSON reply and, when that code is
 * success, builds a download URL from a field of the reply and saves the file to the chosen path.
 * The online-time export asks for a file name, saves the spreadsheet on a thread-pool task, then
 * returns to the UI thread. Each result object links back to the state that created it, so its
 * callback can reach the form.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;
using System.Windows.Forms;
using CefSharp.WinForms.Internals;
using LandaTix;
using LandaTix.Code.Common;
using LandaTix.Code.Enums;
using LandaTix.Code.Models;
using LandaTix.Forms;
using Newtonsoft.Json.Linq;

namespace LandaTix.Code.JSObjects.Main
{
	public partial class JSMain
	{
		private sealed partial class SessionFileDownloadState
		{
			/// <summary>
			/// The result starts as failure with code error, so a non-OK status, a throw or a
			/// failed download all report failure.
			/// </summary>
			internal void Download()
			{
				SessionFileDownloadResult result = new SessionFileDownloadResult();
				result.owner = this;
				result.success = false;
				result.code = EnumErrorCode.error;
				try
				{
					string url = Config.ServerURL + (string)btFy13pd5uf4WC4h18.kgbOBx7BanbFa22Hp9.ol99ukmDA(162800);
					HttpResult httpResult = HttpModule.HttpPost_WithAuth(url, JObject.Parse(request.param));
					JObject job = null;
					if (httpResult.StatusCode == HttpStatusCode.OK)
					{
						job = JObject.Parse(httpResult.Html);
						if (job != null)
						{
							// The code is only read when the status is 200, so any other status
							// leaves it as error.
							result.code = (EnumErrorCode)CheckData.Check_Int(job[(string)btFy13pd5uf4WC4h18.kgbOBx7BanbFa22Hp9.ol99ukmDA(11262)]);
						}
					}
					if (result.code == EnumErrorCode.success)
					{
						// The reply object is non-null here, because the code can only become
						// success after a successful parse.
						string downloadUrl = string.Format((string)btFy13pd5uf4WC4h18.kgbOBx7BanbFa22Hp9.ol99ukmDA(162858), Config.ServerURL, Config.AccountID, Config.SID, CheckData.Check_String(job[(string)btFy13pd5uf4WC4h18.kgbOBx7BanbFa22Hp9.ol99ukmDA(11286)][(string)btFy13pd5uf4WC4h18.kgbOBx7BanbFa22Hp9.ol99ukmDA(40084)]));
						result.success = DownLoadFile.DownloadFile(sfd.FileName, downloadUrl);
					}
				}
				catch (Exception ex)
				{
					LogHelper.Log((string)btFy13pd5uf4WC4h18.kgbOBx7BanbFa22Hp9.ol99ukmDA(162922) + ex.ToString());
				}
				// This runs whether the try block finished or threw, so the page gets an answer in
				// both cases.
				request.owner.parentForm.InvokeOnUiThreadIfRequired(new Action(result.Callback));
			}
		}

		private sealed class SessionFileDownloadResult
		{
			public bool success;

			public EnumErrorCode code;

			public SessionFileDownloadState owner;

			internal void Callback()
			{
				// For example, a success code followed by a failed download sends "0", while a
				// data_error reply sends "2".
				string text = (this.success ? "1" : ((this.code == EnumErrorCode.data_error) ? "2" : "0"));
				((FMain)this.owner.request.owner.parentForm).ExecuteJavascript("SessionFile_Callback" + "('" + text + "');");
			}
		}

		private sealed class OnlineDetailExportState
		{
			public JObject job;

			public List<OnlinetimeExportItem> list;

			public Dictionary<string, string> dic;

			public JSMain main;

			internal void Export()
			{
				OnlineDetailExportResult result = new OnlineDetailExportResult();
				result.owner = this;
				result.sfd = new SaveFileDialog();
				result.sfd.Filter = LandaTix.Res.Public.String49;
				result.sfd.FileName = LandaTix.Res.Main.String69
					+ CheckData.Check_String(this.job[(string)btFy13pd5uf4WC4h18.kgbOBx7BanbFa22Hp9.ol99ukmDA(162714)])
					+ (string)btFy13pd5uf4WC4h18.kgbOBx7BanbFa22Hp9.ol99ukmDA(163028)
					+ CheckData.Check_String(this.job[(string)btFy13pd5uf4WC4h18.kgbOBx7BanbFa22Hp9.ol99ukmDA(162736)])
					+ (string)btFy13pd5uf4WC4h18.kgbOBx7BanbFa22Hp9.ol99ukmDA(54040);
				// Cancelling returns without any callback, so the page is sent no answer.
				if (result.sfd.ShowDialog() != DialogResult.OK)
				{
					return;
				}
				result.success = false;
				((FMain)this.main.parentForm).ExecuteJavascript((string)btFy13pd5uf4WC4h18.kgbOBx7BanbFa22Hp9.ol99ukmDA(162754));
				// The file is written off the UI thread.
				Task.Run(new Action(result.Save));
			}
		}

		private sealed class OnlineDetailExportResult
		{
			public bool success;

			public SaveFileDialog sfd;

			public OnlineDetailExportState owner;

			internal void Save()
			{
				this.success = NPOIHelper.DataSaveToXls<OnlinetimeExportItem>(this.sfd.FileName, this.owner.list, this.owner.dic);
				// The form's script call is marshalled back to the UI thread after the save,
				// sending 1 or 0.
				this.owner.main.parentForm.InvokeOnUiThreadIfRequired(new Action(Callback));
			}

			internal void Callback()
			{
				((FMain)this.owner.main.parentForm).ExecuteJavascript("CheckExExcel_Callback" + "('" + (this.success ? 1 : 0).ToString() + "');");
			}
		}

		private sealed partial class JsonRequestState
		{
			public string json;

			public JSMain owner;
		}
	}
}
