/*
 * Both methods post a session action to the server on a background task, read the integer "code"
 * field of the JSON reply, and then switch to the UI thread to answer the page. deleteSession
 * answers through a fixed page function, while endChatSession answers through the callback it is
 * given and first records the evaluation in the visitor's cached history. A non-OK status or a
 * non-success code shows the same alert; exceptions are only logged.
 */
using CefSharp;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LandaTix.Code.Common;
using LandaTix.Code.Enums;
using LandaTix.Res;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using LandaTix.Code.Models;
using CefSharp.WinForms.Internals;
using LandaTix.Forms;

namespace LandaTix.Code.JSObjects.Main
{
	public partial class JSMain
	{
		public void deleteSession(string param)
		{
			// The HTTP call runs off the calling thread, so results must be marshalled back with
			// InvokeOnUiThreadIfRequired before touching the page.
			Task.Factory.StartNew(new Action(delegate
			{
				try
				{
					string serverURL = Config.ServerURL + "/sessionlist/DeleteSession";
					HttpResult httpResult = HttpModule.HttpPost_WithAuth(serverURL, JsonConvert.DeserializeObject(param));
					// Starting at error means both a non-OK status and a reply that is not a JSON
					// object fall into the alert branch.
					EnumErrorCode code = EnumErrorCode.error;
					JObject jObject = null;
					bool flag = httpResult.StatusCode == System.Net.HttpStatusCode.OK;
					if (flag)
					{
						jObject = JsonConvert.DeserializeObject(httpResult.Html) as JObject;
						bool flag2 = jObject != null;
						if (flag2)
						{
							code = (EnumErrorCode)CheckData.Check_Int(jObject["code"]);
						}
					}
					parentForm.InvokeOnUiThreadIfRequired(delegate
					{
						if (code != EnumErrorCode.success)
						{
							parentForm.ExecuteJavascript(string.Concat(new object[]
							{
								"showAlert('",
								Setting.String52,
								"');"
							}));
						}
						else
						{
							// jObject cannot be null here, because code only becomes success after
							// the reply was parsed into it.
							parentForm.ExecuteJavascript(string.Concat(new object[]
							{
								"chatNest.sessionController.deleteSessionCallback(",
								JsonConvert.SerializeObject(jObject["data"], Formatting.None),
								")"
							}));
						}
					});
				}
				catch (Exception ex)
				{
					LogHelper.Log("调用deleteSession出错：" + ex.ToString());
				}
			}));
		}

		public void endChatSession(string json, IJavascriptCallback callback)
		{
			Task.Factory.StartNew(new Action(delegate
			{
				try
				{
					// If this yields null, the method returns with neither alert nor callback.
					JObject jObject = JsonConvert.DeserializeObject<JObject>(json);
					if (jObject == null)
					{
						return;
					}
					string visitorid = (string)CheckData.Check_String(jObject["visitorid"]);
					string evaluateremark = (string)CheckData.Check_String(jObject["evaluateremark"]);
					int evaluateid = CheckData.Check_Int(jObject["evaluateid"]);
					string param = (string)CheckData.Check_String(jObject["sessionid"]);
					string serverURL = Config.ServerURL + "/chathistory/EndSession";
					// The whole incoming JSON is posted, not only the fields read above.
					HttpResult httpResult = HttpModule.HttpPost_WithAuth(serverURL, JsonConvert.DeserializeObject(json));
					bool flag = httpResult.StatusCode != System.Net.HttpStatusCode.OK;
					JObject jObject2 = null;
					bool success;
					if (flag)
					{
						success = false;
					}
					else
					{
						jObject2 = (JsonConvert.DeserializeObject(httpResult.Html) as JObject);
						bool flag2 = jObject2 != null;
						bool flag3;
						if (flag2)
						{
							EnumErrorCode enumErrorCode = (EnumErrorCode)CheckData.Check_Int(jObject2["code"]);
							flag3 = (enumErrorCode == EnumErrorCode.success);
						}
						else
						{
							flag3 = false;
						}
						success = flag3;
					}
					parentForm.InvokeOnUiThreadIfRequired(delegate
					{
						bool flag4 = !success;
						if (!flag4)
						{
							// Only the first entry whose sessionid matches gets the evaluation
							// (the loop breaks), and the list is stored back under the same
							// visitor.
							List<ChatSessionItem> historySessions = SessionCacheManager.GetHistorySessions(visitorid);
							bool flag5 = historySessions != null;
							if (flag5)
							{
								foreach (ChatSessionItem current in historySessions)
								{
									bool flag6 = current.sessionid == param;
									if (flag6)
									{
										current.evaluateid = evaluateid;
										current.evaluateremark = evaluateremark;
										break;
									}
								}
								SessionCacheManager.CacheHistorySessions(visitorid, historySessions, 30);
							}
							// jObject2 is non-null here, since success requires a parsed reply
							// object.
							callback.ExecuteAsync(new object[]
							{
								JsonConvert.SerializeObject(jObject2["data"], Formatting.None)
							});
						}
						else
						{
							parentForm.ExecuteJavascript(string.Concat(new object[]
							{
								"showAlert('",
								Setting.String52,
								"');"
							}));
						}
					});
				}
				catch (Exception ex)
				{
					// After an exception the page gets no alert and the callback is never called.
					LogHelper.Log("调用endChatSession出错：" + ex.ToString());
				}
			}));
		}
	}
}
