/*
 * Each method takes a visitor id and starts a background task that finds the visitor's cached
 * session, posts it with authentication to a server endpoint and reads the integer "code" from the
 * JSON reply. Unless that code is the error value, it then calls a front-end JavaScript function
 * on the UI thread, passing the serialized session. Connect_NEW uses a different endpoint and also
 * sends opid and remark. Exceptions are logged and not rethrown.
 */
using System;
using System.ComponentModel;
using System.Net;
using System.Threading.Tasks;
using System.Windows.Forms;
using CefSharp;
using CefSharp.WinForms;
using CefSharp.WinForms.Internals;
using LandaTix.Code.Common;
using LandaTix.Code.Enums;
using LandaTix.Code.Models;
using LandaTix.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LandaTix.Code.JSObjects.Main
{
    public partial class JSMain
    {
		/// <summary>
		/// 发起会话
		/// </summary>
		public void Connect(string visitorid)
		{
			// The method returns immediately and reports nothing to its caller, so the blocking
			// HTTP post runs on another thread.
			Task.Factory.StartNew(() =>
			{
				try
				{
					string url = Config.ServerURL + R.common.vistor.api_FetchSession;
					SessionItem session = null;
					EnumErrorCode code;

					// A null or empty visitor id, or a visitor with no cached session, ends the
					// task without a post or script call.
					if (string.IsNullOrEmpty(visitorid))
					{
						return;
					}

					session = SessionCacheManager.GetSessionItem(visitorid);
					if (session == null)
					{
						return;
					}

					HttpResult hr = HttpModule.HttpPost_WithAuth(url, new { accessway = session.accessway, visitorid = visitorid });
					// A non-200 status or a body that is not a JSON object both count as an error,
					// so no script runs.
					if (hr.StatusCode == HttpStatusCode.OK)
					{
						JObject jo = JsonConvert.DeserializeObject(hr.Html) as JObject;
						if (jo != null)
						{
							code = (EnumErrorCode)(CheckData.Check_Int(jo["code"]));
						}
						else
						{
							code = EnumErrorCode.error;
						}
					}
					else
					{
						code = EnumErrorCode.error;
					}

					//执行javascript方法
					parentForm.InvokeOnUiThreadIfRequired(() =>
					{
						if (code != EnumErrorCode.error)
						{
							parentForm.ExecuteJavascript(R.common.function_channel.api_frontconnect + JsonConvert.SerializeObject(session, Formatting.None, Consts.DateTimeConverter) + ")");
						}
					});
				}
				catch (Exception ex)
				{
					// Any exception in the task lands here, including invalid JSON thrown by
					// DeserializeObject.
					LogHelper.Log(R.error.javainterface + ex.ToString());
				}
			});
		}

		/// <summary>
		/// 发起/继续会话
		/// </summary>
		public void Connect_NEW(string visitorid, int opid, string remark)
		{
			Task.Factory.StartNew(() =>
			{
				try
				{
					string url = Config.ServerURL + R.common.vistor.api_FetchSession_NEW;
					SessionItem session = null;
					HttpResult hr;
					EnumErrorCode code;

					if (string.IsNullOrEmpty(visitorid))
					{
						return;
					}

					session = SessionCacheManager.GetSessionItem(visitorid);
					if (session == null)
					{
						return;
					}

					// The flow matches Connect, with opid and remark added to the posted body.
					hr = HttpModule.HttpPost_WithAuth(url, new { accessway = session.accessway, visitorid = visitorid, opid = opid, remark = remark });
					if (hr.StatusCode == HttpStatusCode.OK)
					{
						JObject jo = JsonConvert.DeserializeObject(hr.Html) as JObject;
						if (jo != null)
						{
							code = (EnumErrorCode)(CheckData.Check_Int(jo["code"]));
						}
						else
						{
							code = EnumErrorCode.error;
						}
					}
					else
					{
						code = EnumErrorCode.error;
					}

					parentForm.InvokeOnUiThreadIfRequired(() =>
					{
						if (code != EnumErrorCode.error)
						{
							parentForm.ExecuteJavascript(R.common.function_channel.api_frontconnect + JsonConvert.SerializeObject(session, Formatting.None, Consts.DateTimeConverter) + ")");
						}
					});
				}
				catch (Exception ex)
				{
					LogHelper.Log(R.error.javainterface + ex.ToString());
				}
			});
		}
    }
}
