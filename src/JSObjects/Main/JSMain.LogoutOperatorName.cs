/*
 * Handles three calls from the embedded browser page of the main message window: reporting a
 * logout result, searching cached quick replies by keyword, and saving the operator name on the
 * server. Results go back to the page either by running page script functions through
 * parentForm.ExecuteJavascript or through a callback object the script passed in. Both async
 * methods do their work inside Task.Run and log any exception instead of letting it reach the
 * caller.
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
using System.Linq;
using System.Net;
using System.Threading.Tasks;

namespace LandaTix.Code.JSObjects.Main
{
	/// <summary>
	/// 消息盒主JS接口对象
	/// </summary>
	public partial class JSMain
	{
        /// <summary>
        /// 注销
        /// </summary>
        /// <param name="success"></param>
        /// <param name="avatarurl"></param>
        public void LogoutSuccess(bool success, string avatarurl)
        {
            if (success)
            {
                // JsonConvert.ToString turns the URL into a quoted, escaped JavaScript string
                // literal; a null URL is sent as an empty string so the script call still gets an
                // argument.
                this.parentForm.ExecuteJavascript("showPopover(" + JsonConvert.ToString(avatarurl ?? string.Empty) + ")");
            }
            else
            {
                this.parentForm.ExecuteJavascript("logo_message_action1('" + Public.String33 + "')");
            }
        }

        /// <summary>
        /// 批量获取快捷回复列表
        /// </summary>
        /// <param name="key"></param>
        /// <param name="javascriptCallback"></param>
        public async Task SearchMatchFastReply(string key, IJavascriptCallback javascriptCallback)
        {
            await Task.Run(async () =>
            {
                try
                {
                    JObject jObject = new JObject();
                    jObject["key"] = key;
                    // data stays null when the key is blank or nothing matches, so the page still
                    // receives an object such as {"key":"abc","data":null}.
                    jObject["data"] = null;
                    if (!string.IsNullOrWhiteSpace(key))
                    {
                        // Only text replies (contenttype 0 or 1) are matched, by case-sensitive
                        // substring: key "ank" matches "Thanks", but "THANK" does not.
                        var list = FastReplyCacheManager.GetFastreplyList((item) =>
                        {
                            //只针对类型1：文字进行按键匹配
                            if (item.contenttype > 1)
                            {
                                return false;
                            }
                            return item.content.Contains(key);
                        });


                        if (list != null && list.Count > 0)
                        {
                            // Only the content strings are sent, as a JSON array, not the full
                            // reply items.
                            jObject["data"] = JToken.FromObject(list.Select(anl => anl.content).ToList());
                        }
                    }

                    // If anything above throws, this line is skipped and the callback is never
                    // run, so the page gets no reply.
                    await javascriptCallback.ExecuteAsync(jObject.ToString(Formatting.None));
                }
                catch (Exception ex)
                {
                    LogHelper.Log("搜索快捷回复失败:" + ex.ToString());
                }
            });
        }

        /// <summary>
        /// 设置用户操作命名
        /// </summary>
        /// <param name="name"></param>
        public async Task SetOperatorname(string name)
        {
            await Task.Run(() =>
            {
                try
                {
                    EnumErrorCode code;
                    if (string.IsNullOrEmpty(name))
                    {
                        // A null or empty name returns without any script call; a whitespace-only
                        // name is still posted.
                        return;
                    }
                    var html = HttpModule.HttpPost_WithAuth(Config.ServerURL + "/api/my/operatorname", new { directory = name });
                    JObject jObj = null;
                    // Starting from error means a non-200 status or a body that is not a JSON
                    // object falls to the default branch.
                    code = EnumErrorCode.error;
                    //检测网络
                    if (html.StatusCode == HttpStatusCode.OK)
                    {
                        jObj = JsonConvert.DeserializeObject(html.Html) as JObject;
                        if (jObj != null)
                        {
                            //根据code获取结果
                            code = (EnumErrorCode)CheckData.Check_Int(jObj["code"]);
                        }
                    }
                    // The request ran on a pool thread, so the script calls are moved to the UI
                    // thread first.
                    this.parentForm.InvokeOnUiThreadIfRequired(() =>
                    {
                        switch (code)
                        {
                            case EnumErrorCode.success:
                                this.parentForm.ExecuteJavascript("operatorname_success()");
                                break;
                            case EnumErrorCode.operatorname_invalid:
                                this.parentForm.ExecuteJavascript("logo_message_action1('" + Setting.String32 + "')");
                                break;
                            default:
                                this.parentForm.ExecuteJavascript("logo_message_action1('" + Public.String33 + "')");
                                break;
                        }
                    });
                }
                catch (Exception ex)
                {
                    LogHelper.Log("设置操作员名称失败:" + ex.ToString());
                }
            });
        }
    }
}
