/*
 * Exposes JSMain methods that the browser page calls to get quick-reply items with their groups,
 * or a session list from the server, and returns the result as JSON text to a JavaScript callback.
 * Each method builds its data first, then runs the callback on the UI thread of parentForm. Any
 * exception is only logged, and then the callback is never run.
 */
using CefSharp;
using CefSharp.WinForms.Internals;
using LandaTix.Code.Common;
using LandaTix.Code.Enums;
using LandaTix.Code.Models;
using LandaTix.Forms;
using LandaTix.Res;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Windows.Forms;

namespace LandaTix.Code.JSObjects.Main
{
    /// <summary>
    /// 主界面
    /// </summary>
    public partial class JSMain
    {
        /// <summary>
        /// 获取快捷回复列表
        /// </summary>
        /// <param name="callback"></param>
        public void GetCurrentFastreplyList(IJavascriptCallback callback)
        {
            try
            {
                // Only items and groups with istop equal to 1 are returned.
                List<FastreplyItem> replys = FastReplyCacheManager.GetFastreplyList(a => a.istop == 1);
                List<FastreplyGroupItem> groups = FastReplyCacheManager.GetFastreplyGroupList(a=>a.istop==1);
                // The callback runs on the form's UI thread, switching to it only when the current
                // thread is a different one.
                this.parentForm.InvokeOnUiThreadIfRequired(() =>
                {
                    // Sends JSON shaped like {"replys":[...],"groups":[...]}; a null list is
                    // written as null.
                    callback.ExecuteAsync(JsonConvert.SerializeObject(new { replys = replys, groups = groups }, Formatting.None));
                });
            }
            catch (Exception e)
            {
                LogHelper.Log("出错:" + e.ToString());
            }
        }

        /// <summary>
        /// 根据标题检索快捷回复列表
        /// </summary>
        /// <param name="callback"></param>
        /// <param name="key"></param>
        public void GetFastreplyListByKey(IJavascriptCallback callback, string key)
        {
            try
            {
                JObject data = new JObject();
                data["keyword"] = key;
                List<FastreplyGroupItem> groups = FastReplyCacheManager.GetFastreplyGroupList();
                // A null or empty key returns every reply. Otherwise an item matches on its title,
                // or on its content only when contenttype is 1 or less. For example, key "退款"
                // matches the title "关于退款"; with contenttype 2, content that holds the key does
                // not match unless the title does. Contains here is case-sensitive.
                List<FastreplyItem> replys = string.IsNullOrEmpty(key) ? FastReplyCacheManager.GetFastreplyList():FastReplyCacheManager.GetFastreplyList(a => a.title.Contains(key) || (a.contenttype <= 1 && a.content.Contains(key)));

                data.Add("replys", replys == null ? null : JToken.FromObject(replys));
                data.Add("groups", groups == null ? null : JToken.FromObject(groups));

                this.parentForm.InvokeOnUiThreadIfRequired(() =>
                {
                    callback.ExecuteAsync(JsonConvert.SerializeObject(new { replys = replys, groups = groups }, Formatting.None));
                });
            }
            catch (Exception e)
            {
                LogHelper.Log("出错:" + e.ToString());
            }
        }

        #region 获取服务端的列表数据
        /// <summary>
        /// 获取服务端的会话列表数据
        /// </summary>
        /// <param name="callback"></param>
        public void GetServerSessionList(IJavascriptCallback callback, string param)
        {
            try
            {
                // param must be JSON object text; anything else throws and is logged.
                JObject data=(JObject)JObject.Parse(param);
                string url = Config.ServerURL + Res.Public.String298;
                HttpResult result = HttpModule.HttpPost_WithAuth(url, data);
                EnumErrorCode code = EnumErrorCode.error;
                JObject jData = null;
                // A status other than OK leaves jData null, so the page receives the text "null".
                if (result.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    jData = (JObject)JObject.Parse(result.Html);
                    if (jData != null)
                    {
                        code = (EnumErrorCode)CheckData.Check_Int(jData[Res.Public.String11262]);
                    }
                }
                SessionItem session = (SessionItem)SessionCacheManager.GetSessionItem(CheckData.Check_String(data[Res.Public.String9498]));
                this.parentForm.InvokeOnUiThreadIfRequired(() =>
                {
                    // The page receives the server's parsed response unchanged, whatever its error
                    // code.
                    callback.ExecuteAsync(JsonConvert.SerializeObject(jData, Formatting.None));
                });
            }
            catch (Exception e)
            {
                LogHelper.Log("出错:" + e.ToString());
            }
        }
        #endregion

    }
}
