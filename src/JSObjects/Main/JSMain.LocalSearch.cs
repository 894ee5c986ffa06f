/*
 * Substring searches run over cached sessions or operators and push the matches to the page as
 * JSON, by running a script on the parent form's UI thread. GetWorkOrders works on its own thread:
 * it reads a visitor's history work orders from the cache, and on a cache miss it seeds an empty
 * entry, synchronizes and reads again. It then hands the JSON to a JavaScript callback on the UI
 * thread. Every method logs exceptions instead of rethrowing them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

using CefSharp;
using CefSharp.WinForms.Internals;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using LandaTix.Code.Cache;
using LandaTix.Code.Common;
using LandaTix.Code.Models;
using LandaTix.Forms;
using LandaTix.Code.Enums;


namespace LandaTix.Code.JSObjects.Main
{
    public partial class JSMain
    {
		////////////////////////////////////////////////////////////////
		public void SearchSession(string key)
		{
			try
			{
				key = CheckData.Check_String(key);

				JObject result = new JObject();

				// A session matches if its nickname contains the key, or if it has a non-empty
				// iplocation that contains it; key "abc" matches nickname "xabcx".
				Predicate<SessionItem> action = new Predicate<SessionItem>(a => 
					a.nickname.Contains(key) ||
					    (!string.IsNullOrEmpty(a.iplocation)&&
                    	    a.iplocation.Contains(key)));

				List<SessionItem> items = SessionCacheManager.GetSessionList().FindAll(action);
				// When nothing matches, the page receives an empty "sessionlist" array.
				result.Add("sessionlist", items != null ? JToken.FromObject(items) : null);
	
				// Invoke blocks this thread until the script has run on the form's UI thread.
				this.parentForm.Invoke(new Action(() =>
                {
                    this.parentForm.ExecuteJavascript($"pageMain.sender({result.ToString(Formatting.None, Consts.DateTimeConverter)})");
                }));
			}
			catch (Exception ex)
			{
				LogHelper.Log("搜索会话出错==>" + ex.ToString());
			}
		}
    	
		////////////////////////////////////////////////////////////////
		public void SearchFriend(string key)
		{
			try
			{
				key = CheckData.Check_String(key);

				JObject result = new JObject();

				// Only nicknames are searched here; the results come from the session cache but go
				// out under "friendlist".
				Predicate<SessionItem> action = new Predicate<SessionItem>(a => a.nickname.Contains(key));

				List<SessionItem> items = SessionCacheManager.GetSessionList().FindAll(action);
				result.Add("friendlist", items != null ? JToken.FromObject(items) : null);
	
				this.parentForm.Invoke(new Action(()=>
                {
                    this.parentForm.ExecuteJavascript($"pageMain.sender({result.ToString(Formatting.None, Consts.DateTimeConverter)})");
                }));
			}
			catch (Exception ex)
			{
				LogHelper.Log("搜索好友出错==>" + ex.ToString());
			}
		}
    	
		////////////////////////////////////////////////////////////////
		public void SearchOperator(string key)
		{
			try
			{
				key = CheckData.Check_String(key);
			
				JObject result = new JObject();

				// Operators come from the settings cache and are matched on operatorname alone.
				Predicate<OperatorItem> action = new Predicate<OperatorItem>(a => a.operatorname.Contains(key));
				
				List<OperatorItem> items = SettingCacheManager.GetOperatorList().FindAll(action);
				result.Add("operatorlist", items != null ? JToken.FromObject(items) : null);
	
				this.parentForm.Invoke(new Action(()=>
                {                
                    this.parentForm.ExecuteJavascript($"pageMain.sender({result.ToString(Formatting.None, Consts.DateTimeConverter)})");
                }));
			}
			catch (Exception ex)
			{
				LogHelper.Log("搜索客服出错==>" + ex.ToString());
			}
		}

		////////////////////////////////////////////////////////////////
		public void GetWorkOrders(string visitorid, IJavascriptCallback callback)
		{
            // The cache lookup and possible synchronization run off the calling thread; an empty
            // visitorid returns without ever calling the callback.
            new Thread(()=> {
			try
			{
				if (string.IsNullOrEmpty(visitorid))
				{
					return;
				}

				List<WorkOrderItem> workorders = WorkOrderCacheManager.GetHistoryWorkOrders(visitorid);

				if (workorders == null)
				{
					// An empty list is cached before syncing, so a later read of this entry finds
					// a list rather than null.
					WorkOrderCacheManager.CacheHistoryWorkOrders(visitorid, new List<WorkOrderItem>(), 1);

					// The cache is reread only if synchronization reports success; otherwise
					// workorders stays null.
					if (SynchCommonData.SynchWorkOrders(visitorid, 0, 0, 20))
					{
						workorders = WorkOrderCacheManager.GetHistoryWorkOrders(visitorid);
					}
				}

				JObject result = new JObject();

				result.Add(EncodedStrings.Get(18680), visitorid);
				result.Add(EncodedStrings.Get(18702), 0);
				// A null list is sent as JSON null.
				result.Add(EncodedStrings.Get(11286), workorders == null ? null : JToken.FromObject(workorders));

				parentForm.InvokeOnUiThreadIfRequired(new Action(()=>
                                                 {
                                                     callback.ExecuteAsync(result.ToString(Formatting.None, Consts.DateTimeConverter));
                                                 }));
			}
			catch (Exception ex)
			{
				// The callback is not invoked after an exception.
				LogHelper.Log("GetWorkOrders==>" + ex.ToString());
			}
            }).Start();
		}

	}
}
