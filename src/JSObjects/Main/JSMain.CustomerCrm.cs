/*
 * Handles customer CRM requests that come from page script. Each method does its work on a
 * thread-pool task, so the browser call returns at once. The work reads the session cache, posts
 * to the server with auth when needed and updates the CRM cache. Results go back to the page as
 * script run on the form's UI thread. Any exception is logged and goes no further.
 */
using System;
using System.Net;
using System.Threading.Tasks;
using System.Windows.Forms;

using CefSharp;
using CefSharp.WinForms.Internals;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using LandaTix.Code.Common;
using LandaTix.Code.Enums;
using LandaTix.Code.Models;
using LandaTix.Forms;
using LandaTix.Res;

namespace LandaTix.Code.JSObjects.Main
{
	public partial class JSMain
	{
		/// <summary>
		/// 保存客户基本信息
		/// </summary>
		/// <param name="json"></param>
		public void SaveCustomerInfo(string json)
		{
			Task.Run(() =>
			{
				try
				{
					JObject data = JsonConvert.DeserializeObject<JObject>(json);
					// An empty or unusable payload returns silently, and no tip is shown.
					if (data == null) return;

					string dataJson = CheckData.Check_String(data["customer_info"]);
					if (string.IsNullOrEmpty(dataJson)) return;

					// The customer_info value is used as the session key; LoadCustomerCRM writes
					// the visitor id under the same field.
					SessionItem sessionItem = SessionCacheManager.GetSessionItem(dataJson);
					if (sessionItem == null) return;//如果列表中不存在此会话，则不作处理

					string url = Config.ServerURL + "/wx_api/javascript/update_visitor_info";
					HttpResult result = HttpModule.HttpPost_WithAuth(url, data);

					JObject jObj = null;
					// The code starts as error, so a non-200 status, a body that is not a JSON
					// object or a missing code all end up showing the failure tip.
					EnumErrorCode code = EnumErrorCode.error;
					if (result.StatusCode == HttpStatusCode.OK)
					{
						jObj = JsonConvert.DeserializeObject(result.Html) as JObject;
						if (jObj != null)
						{
							code = (EnumErrorCode)CheckData.Check_Int(jObj["code"]);
						}
					}

					// The cache only takes data the server accepted.
					if (code == EnumErrorCode.success)
					{
						//更新对应会话的CRM
						CRMCacheManager.SaveCustomerInfo(data);
					}

					parentForm.InvokeOnUiThreadIfRequired(() =>
					{
						if (code != EnumErrorCode.success) //更新接口失败
						{
							parentForm.ExecuteJavascript("ShowTips('" + Public.String33 + "')");
						}
					});
				}
				catch (Exception ex)
				{
					// On an exception the page gets no tip at all.
					LogHelper.Log("@function(SaveCustomerInfo)\n" + ex);
				}
			});
		}

        /// <summary>
        /// 加载客户 CRM资料
        /// </summary>
        /// <param name="visitorid"></param>
        public void LoadCustomerCRM(string visitorid, IJavascriptCallback callback)
		{
			Task.Run(() =>
			{
				try
				{
					if (string.IsNullOrEmpty(visitorid)) return;

					SessionItem sessionItem = SessionCacheManager.GetSessionItem(visitorid);
					if (sessionItem == null) return;//如果列表中不存在此会话，则不作处理

					// The code starts as success, so a cache hit skips the server and reports
					// success.
					EnumErrorCode code = EnumErrorCode.success;
					CustomerItem customerItem = CRMCacheManager.GetCustomerItem(sessionItem.visitorid);

					if (customerItem == null)
					{
						string url = Config.ServerURL + "/wx_api/javascript/query_visitor_info";
						HttpResult result = HttpModule.HttpPost_WithAuth(url, new { visitorid = visitorid });

						JObject jObj = null;
						code = EnumErrorCode.error;
						if (result.StatusCode == HttpStatusCode.OK)
						{
							jObj = JsonConvert.DeserializeObject(result.Html) as JObject;
							if (jObj != null)
							{
								code = (EnumErrorCode)CheckData.Check_Int(jObj["code"]);
							}
						}

						// On any failure customerItem stays null, so the page receives the error
						// status with null customers.
						if (code == EnumErrorCode.success && jObj != null)
						{
							if (jObj["customers"] != null)
							{
								customerItem = ((JToken)jObj["customers"]).ToObject<CustomerItem>();
							}
							else
							{
								//如果没有CRM资料，我们将初始化一个对象，默认里面将有值
								customerItem = new CustomerItem();
								customerItem.visitorid = visitorid;
								// The remark wins over the nickname; for example, an empty remark
								// with nickname "N" gives the name "N".
								customerItem.name = string.IsNullOrEmpty(sessionItem.remark) ? sessionItem.nickname : sessionItem.remark;
								customerItem.accessway = sessionItem.accessway;
								// The account fields are copied only when accessway is greater
								// than 3.
								if (sessionItem.accessway > 3)
								{
									customerItem.appid = sessionItem.appid;
									customerItem.appname = sessionItem.appname;
									customerItem.nickname = sessionItem.nickname;
									customerItem.openid = sessionItem.openid; //设置openid
									customerItem.createtime = sessionItem.createtime;//创建时间
									customerItem.headimgurl = sessionItem.headimgurl;
									customerItem.sex = sessionItem.sex;
								}
								customerItem.operatorid = Config.OperatorID;//操作员ID
								customerItem.groupid = Config.GroupID;
								customerItem.creatorid = Config.OperatorID;
								customerItem.updatetime = DateTime.Now;
							}
							// Both server data and the built default are cached, so the next load
							// for this visitor skips the request.
							CRMCacheManager.AddCustomerItem(customerItem);
						}
					}

					var data = new JObject();
					data.Add("customer_info", visitorid);
					data.Add("status", (int)code);
					data.Add("customers", customerItem == null ? null : JObject.FromObject(customerItem));

					parentForm.InvokeOnUiThreadIfRequired(() =>
					{
						// The JSON text becomes an escaped single-quoted script string, so
						// LoadCustomers receives a string rather than an object.
						parentForm.ExecuteJavascript("LoadCustomers(" + JsonConvert.ToString(data.ToString(), '\'') + ")");
					});
				}
				catch (Exception ex)
				{
					LogHelper.Log("@function(LoadCustomerCRM)\n" + ex);
				}
			});
        }
	}
}
