/*
 * Connects the browser page with the server and a local quick-reply cache. Each method does its
 * work, then passes a JSON string to the page's JavaScript callback. If an exception occurs, it is
 * logged and the callback is not called. One method posts page-supplied parameters to the server
 * and returns part of a successful response. The other two read reply and group lists from
 * FastReplyCacheManager, either whole or filtered by a keyword.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using LandaTix.Code.Common;
using CefSharp;
using System.Windows.Forms;
using CefSharp.WinForms.Internals;
using LandaTix.Code.Models;
using System.Media;
using System.Net;
using ICSharpCode.SharpZipLib.Zip;
using LandaTix.Forms;
using System.Drawing.Imaging;
using LandaTix.Code.Enums;
using System.Web;
using System.Windows.Input;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;

namespace LandaTix.Code.JSObjects.Main
{
    /// <summary>
    /// 系统主窗体对应的JS暴露的对象
    /// </summary>
    public partial class JSMain
    {
        /// <summary>
        /// 将参数提交到服务器，成功时把返回的数据交给回调，失败时在主窗体提示
        /// </summary>
        private void PostParamAndCallback(string param, IJavascriptCallback callback)
        {
            try
            {
                string url = Config.ServerURL + "";
                // The page's JSON parameter string is parsed into an object first, so it is sent
                // as structured data rather than as a raw string.
                HttpResult result = HttpModule.HttpPost_WithAuth(url, JsonConvert.DeserializeObject(param));
                // Starts as error, so a non-OK status or a body that is not a JSON object goes to
                // the failure branch, which never reads jData.
                EnumErrorCode code = EnumErrorCode.error;
                JObject jData = null;
                if (result.StatusCode == HttpStatusCode.OK)
                {
                    jData = JsonConvert.DeserializeObject(result.Html) as JObject;
                    if (jData != null)
                    {
                        code = (EnumErrorCode)CheckData.Check_Int(jData[""]);
                    }
                }
                // The callback and the page script run on the main form's UI thread. The code and
                // data are already fixed before the switch.
                parentForm.InvokeOnUiThreadIfRequired(() =>
                {
                    if (code == EnumErrorCode.success)
                    {
                        callback.ExecuteAsync(JsonConvert.SerializeObject(jData[""], Formatting.None));
                    }
                    else
                    {
                        parentForm.ExecuteJavascript("" + LandaTix.Res.Setting.String1 + "");
                    }
                });
            }
            catch (Exception ex)
            {
                LogHelper.Log("" + ex.ToString());
            }
        }

        /// <summary>
        /// 获取全部快捷回复及分组
        /// </summary>
        private void LoadFastreplyData(IJavascriptCallback callback)
        {
            try
            {
                JObject jResult = new JObject();
                // Both lookups pass null as the filter. A list that comes back null is written as
                // JSON null rather than left out.
                List<FastreplyItem> replys = FastReplyCacheManager.GetFastreplyList(null);
                List<FastreplyGroupItem> groups = FastReplyCacheManager.GetFastreplyGroupList(null);
                jResult.Add("replys", replys == null ? null : JToken.FromObject(replys));
                jResult.Add("groups", groups == null ? null : JToken.FromObject(groups));
                // Serialized with the shared date-time converter, so date fields take its format.
                callback.ExecuteAsync(JsonConvert.SerializeObject(jResult, Formatting.None, new JsonConverter[] { Consts.DateTimeConverter }));
            }
            catch (Exception ex)
            {
                LogHelper.Log("" + ex.ToString());
            }
        }

        /// <summary>
        /// 按关键字搜索快捷回复
        /// </summary>
        private void SearchFastreplyData(string key, IJavascriptCallback callback)
        {
            try
            {
                // Groups are always returned in full, even when replies are filtered.
                List<FastreplyGroupItem> groups = FastReplyCacheManager.GetFastreplyGroupList(null);
                // A null or empty key returns every reply. Otherwise && binds tighter than ||, so
                // a reply matches on its title, or on its content only when contenttype is at most
                // 1. For example, a reply with contenttype 2 whose key appears only in its content
                // is excluded. Matching is case-sensitive.
                List<FastreplyItem> replys = string.IsNullOrEmpty(key)
                    ? FastReplyCacheManager.GetFastreplyList(null)
                    : FastReplyCacheManager.GetFastreplyList(r => r.title.Contains(key) || r.contenttype <= 1 && r.content.Contains(key));
                parentForm.InvokeOnUiThreadIfRequired(() =>
                {
                    // Sends an object with replys and groups properties, serialized without the
                    // custom date converter.
                    callback.ExecuteAsync(JsonConvert.SerializeObject(new { replys, groups }, Formatting.None));
                });
            }
            catch (Exception ex)
            {
                LogHelper.Log("" + ex.ToString());
            }
        }
    }
}
