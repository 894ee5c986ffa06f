/*
 * Lets the page pick a local file and upload it to the server, then reports the outcome back to
 * JavaScript. Each method shows an open-file dialog on the UI thread through parentForm.Invoke,
 * then posts the chosen file as an authenticated multipart form from a background delegate. The
 * reply counts as a success only if the status is OK, the body parses as a JSON object and its
 * code field equals success. Results return on the UI thread. SelFile can enforce a size cap,
 * while UploadFile first measures the media duration and hands its result to OnMediaUploaded.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Windows.Forms;
using CefSharp;
using CefSharp.WinForms;
using CefSharp.WinForms.Internals;
using LandaTix.Code.Common;
using LandaTix.Code.Enums;
using LandaTix.Res;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LandaTix.Code.JSObjects.Settings
{
	public partial class JSSettings
	{
		public void SelFile(string param, int maxsize, bool isthumb, IJavascriptCallback callback)
		{
			// Runs at once on the calling thread, the dialog on the UI thread; only the upload
			// below moves off it.
			new Action(delegate
			{
				OpenFileDialog openFileDialog = new OpenFileDialog();
				openFileDialog.Filter = Setting.String17;
				// The dialog must be shown on the form's thread, so Invoke blocks here until the
				// user closes it; cancelling ends the call silently.
				if ((DialogResult)parentForm.Invoke(new Func<DialogResult>(openFileDialog.ShowDialog)) != DialogResult.OK)
				{
					return;
				}
				string filename = openFileDialog.FileName;
				// The size cap only applies when param is non-empty; otherwise any size is
				// uploaded.
				if (param.IsNotEmpty())
				{
					FileInfo fileInfo = new FileInfo(filename);
					// maxsize is in megabytes, so for example maxsize 5 allows up to 5 × 1024 ×
					// 1024 = 5,242,880 bytes.
					if (fileInfo.Length > maxsize * 1024 * 1024)
					{
						parentForm.ExecuteJavascript("" + string.Format(Setting.String65, maxsize.ToString() + "") + "");
						return;
					}
				}
				// BeginInvoke runs the upload asynchronously so the network post does not hold the
				// dialog's caller.
				new Action(delegate
				{
					try
					{
						string url = Config.ServerURL + "" + isthumb.ToString();
						List<FormItem> formItems = new List<FormItem>();
						FormItem formItem = new FormItem();
						formItem.Value = filename;
						formItem.IsFile = true;
						formItems.Add(formItem);
						HttpResult httpResult = HttpModule.HttpFormPost_WithAuth(url, formItems);
						EnumErrorCode code = EnumErrorCode.error;
						JObject jData = null;
						if (httpResult.StatusCode == HttpStatusCode.OK)
						{
							jData = JsonConvert.DeserializeObject(httpResult.Html) as JObject;
							if (jData != null)
							{
								code = (EnumErrorCode)CheckData.Check_Int(jData[""]);
							}
						}
						// code and jData are captured by this closure, so they must be fully set
						// before the switch to the UI thread.
						parentForm.InvokeOnUiThreadIfRequired(delegate
						{
							if (code == EnumErrorCode.success)
							{
								// Only the value of one field of the reply is serialized and
								// passed to the page callback.
								callback.ExecuteAsync(JsonConvert.SerializeObject(jData[""], Formatting.None));
							}
							else
							{
								parentForm.ExecuteJavascript("" + Setting.String52 + "");
							}
						});
					}
					catch (Exception ex)
					{
						// Failures are logged here and reported to the page as an error.
						LogHelper.Log("" + ex.ToString());
						parentForm.InvokeOnUiThreadIfRequired(delegate
						{
							parentForm.ExecuteJavascript("" + Setting.String52 + "");
						});
					}
				}).BeginInvoke(null, null);
			})();
		}

		public void UploadFile(int istmp, IJavascriptCallback callback)
		{
			new Action(delegate
			{
				OpenFileDialog ofd = new OpenFileDialog();
				ofd.Filter = Setting.String56;
				if ((DialogResult)parentForm.Invoke(new Func<DialogResult>(ofd.ShowDialog)) != DialogResult.OK)
				{
					return;
				}
				new Action(delegate
				{
					try
					{
						string fileName = ofd.FileName;
						string oname = ofd.SafeFileName;
						VAEncoder encoder = new VAEncoder();
						VAFile vaFile = new VAFile(fileName);
						encoder.GetMediaInfo(vaFile);
						TimeSpan duration = vaFile.Duration;
						// The duration is rounded up to whole seconds, so 12.3 seconds is sent as
						// 13.
						int seconds = (int)Math.Ceiling(duration.TotalSeconds);
						string url = string.Concat(new string[] { Config.ServerURL, "", istmp.ToString(), "", seconds.ToString() });
						List<FormItem> formItems = new List<FormItem>();
						FormItem formItem = new FormItem();
						formItem.Value = fileName;
						formItem.IsFile = true;
						formItems.Add(formItem);
						HttpResult httpResult = HttpModule.HttpFormPost_WithAuth(url, formItems);
						EnumErrorCode code = EnumErrorCode.error;
						JObject jData = null;
						if (httpResult.StatusCode == HttpStatusCode.OK)
						{
							jData = JsonConvert.DeserializeObject(httpResult.Html) as JObject;
							if (jData != null)
							{
								code = (EnumErrorCode)CheckData.Check_Int(jData[""]);
							}
						}
						parentForm.InvokeOnUiThreadIfRequired(delegate
						{
							// OnMediaUploaded receives the original file name so it can report
							// which file the result belongs to.
							OnMediaUploaded(code, jData, oname, callback);
						});
					}
					catch (Exception ex)
					{
						LogHelper.Log("" + ex.ToString());
						parentForm.InvokeOnUiThreadIfRequired(delegate
						{
							// The name is read again from the dialog because oname is scoped to
							// the try block.
							OnMediaUploaded(EnumErrorCode.error, null, ofd.SafeFileName, callback);
						});
					}
				}).BeginInvoke(null, null);
			})();
		}
	}
}
