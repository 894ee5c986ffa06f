/*
 * Bridges two browser calls to the host: one reopens the video chat request window in the page,
 * the other translates text. Show_VideoWindow reads a visitor id and state from the incoming JSON
 * and runs a script on the UI thread. TextTranslate does its work on a pool thread. It replies
 * through the supplied callback on success, or shows a page tip when the translation comes back
 * empty.
 */
using System;
using CefSharp;
using Newtonsoft.Json;

using LandaTix.Properties;
using LandaTix.Code.Common;
using System.Threading.Tasks;
using LandaTix.Forms;
using System.Windows.Forms;
using System.Management;
using LandaTix.Code.Models;
using Newtonsoft.Json.Linq;
using CefSharp.WinForms.Internals;

namespace LandaTix.Code.JSObjects.Main
{
    public partial class JSMain
    {
        /// <summary>
        /// 显示视频聊天请求窗口
        /// </summary>
        /// <param name="json"></param>
        public async Task Show_VideoWindow(string json, IJavascriptCallback javascriptCallback)
        {
            dynamic data = JsonConvert.DeserializeObject<JObject>(json);
            string visitorid = data["visitorid"];
            int state = CheckData.Check_Int(data["state"]);

            parentForm.InvokeOnUiThreadIfRequired(() =>
            {
                // JsonConvert.ToString with a single-quote delimiter escapes visitorid and wraps
                // it in single quotes, so quotes inside the id cannot end the script string early.
                parentForm.ExecuteJavascript("VSMain.Show_VideoWindow(" + JsonConvert.ToString(visitorid, '\'') + ",'" + state + "'," + null + ");");
            });
        }

        /// <summary>
        /// 翻译
        /// </summary>
        /// <param name="json"></param>
        /// <param name="javascriptCallback"></param>
        /// <returns></returns>
        public async Task TextTranslate(string json, IJavascriptCallback javascriptCallback)
        {
            // Task.Run keeps the translation call off the calling thread.
            await Task.Run(async () =>
            {
                try
                {
                    JObject data = JsonConvert.DeserializeObject<JObject>(json);
                    if (data == null || data["value"] == null || string.IsNullOrEmpty(data["value"].ToString()))
                    {
                        // A missing or empty value ends the call silently, and the callback is
                        // never invoked.
                        return;
                    }

                    string fromType = data["fromType"].ToString();
                    string translateType = data["translateType"].ToString();
                    string value = data["value"].ToString();

                    string resulttext = Translate.TextTranslate(value, fromType, translateType);

                    if (!string.IsNullOrEmpty(resulttext))
                    {
                        // JObject.Add throws if the input already has a resulttext key, and the
                        // catch below then only logs it. The original request fields are echoed
                        // back with the result.
                        data.Add("resulttext", (JToken)resulttext);
                        await javascriptCallback.ExecuteAsync(JsonConvert.SerializeObject(data, Formatting.None));
                    }
                    else
                    {
                        parentForm.InvokeOnUiThreadIfRequired(() =>
                        {
                            // The tip script runs on the UI thread.
                            parentForm.ExecuteJavascript("VSMain.ShowTip('" + Res.Public.String33 + "');");
                        });
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.Log("TextTranslate error:" + ex.ToString());
                }
            });
        }
    }
}
