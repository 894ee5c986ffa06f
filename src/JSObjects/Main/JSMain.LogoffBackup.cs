/*
 * Handles three calls from the page's script, all reporting back through parentForm. logoffMe runs
 * a script built from resource strings and then refreshes the chat list. backupData saves the
 * given text to local settings for the current operator, then fires the script callback on the UI
 * thread. stickyMsg posts the given JSON to the server on a worker task and checks the reply. Back
 * on the UI thread, it either hands part of the reply, plus paging values and a local setting, to
 * a named script callback, or runs a fallback script.
 */
using CefSharp;
using CefSharp.WinForms;
using CefSharp.WinForms.Internals;
using LandaTix.Code.Common;
using LandaTix.Code.Enums;
using LandaTix.Forms;
using LandaTix.Res;
using Microsoft.VisualBasic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Net;
using System.Security.Cryptography;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace LandaTix.Code.JSObjects.Main
{
    /// <summary>
    /// 主界面JS后台对象，功能类子界面无其它作用
    /// </summary>
    public partial class JSMain
    {
        /// <summary>
        /// 退出本人帐号
        /// </summary>
        public void logoffMe()
        {
            bool success = true;
            if (success)
            {
                // The script text is two resource strings joined together, and the chat list
                // refresh runs only after it has been sent.
                parentForm.ExecuteJavascript(Res.Setting.String52 + Res.Public.String34 + "");

                refreshChatList();  //刷新为空
            }
            else
            {
                parentForm.ExecuteJavascript(Res.Setting.String52 + Res.Public.String33 + "");
            }
        }

        /// <summary>
        /// 备份数据
        /// </summary>
        public void backupData(string param, IJavascriptCallback callback)
        {
            try
            {
                // If saving throws, the callback below never runs and the page gets no reply,
                // because the error is only logged.
                Config.UpdateLocalSetting(Res.Setting.String52, param, Config.OperatorID);

                parentForm.InvokeOnUiThreadIfRequired(() => callback.ExecuteAsync());
            }
            catch (Exception ex)
            {
                LogHelper.Log(Res.Setting.String76 + ex.ToString());
            }
        }


        /// <summary>
        /// 消息置顶
        /// </summary>
        public void stickyMsg(string json, string callback)
        {
            // Runs on a pool thread, so this method returns before the request ends and results
            // reach the page only through script.
            Task.Run(() =>
            {
                try
                {
                    JObject tempjo = JsonConvert.DeserializeObject<JObject>(json);
                    // JSON text of null yields no object, and the method returns without any reply
                    // to the page.
                    if (tempjo == null)
                    {
                        return;
                    }

                    int page = CheckData.Check_Int(tempjo[""]);
                    int size = CheckData.Check_Int(tempjo[""]);

                    string url = Config.ServerURL + Res.Setting.String64;

                    // The whole incoming JSON is posted, not just the paging values read above.
                    var result = HttpModule.HttpPost_WithAuth(url, JsonConvert.DeserializeObject(json));
                    bool success = false;
                    JObject jData = null;

                    // Success needs an OK status, a body that parses as an object, and the success
                    // error code; anything else takes the fallback branch.
                    if (result.StatusCode == HttpStatusCode.OK)
                    {
                        jData = JsonConvert.DeserializeObject(result.Html) as JObject;
                        if (jData != null)
                        {
                            EnumErrorCode code = (EnumErrorCode)CheckData.Check_Int(jData[""]);
                            if (code == EnumErrorCode.success)
                            {
                                success = true;
                            }
                        }
                    }

                    parentForm.InvokeOnUiThreadIfRequired(() =>
                    {
                        if (success)
                        {
                            // jData is non-null whenever success is true, so this indexing runs
                            // only on a parsed reply.
                            jData[""][""] = page;
                            jData[""][""] = size;
                            string value = Config.GetLocalSettingValue(Res.Setting.String52);
                            // A missing setting is still written as a null token rather than left
                            // out.
                            jData[""][""] = value != null ? JToken.FromObject(value) : (JToken)value;
                            parentForm.ExecuteJavascript(callback + "" + JsonConvert.SerializeObject(jData[""], Formatting.None) + "");
                        }
                        else
                        {
                            parentForm.ExecuteJavascript(Res.Setting.String52 + Res.Setting.String1 + "");
                        }
                    });
                }
                catch (Exception ex)
                {
                    // Failures on the worker, including bad JSON, are only logged and the page
                    // gets no reply.
                    LogHelper.Log("" + ex.ToString());
                }
            });
        }


    }


}
