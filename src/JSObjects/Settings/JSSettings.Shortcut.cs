/*
 * Exposes shortcut settings to the embedded browser page, where each method takes a JavaScript
 * callback name and answers by running script on the page. QueryShortcutState reads the key
 * combination from Config and asks KeyboardHook whether it is already registered.
 * SaveShortcutSetting and QueryPageList send the page's JSON to the server on a thread-pool task
 * and check both the HTTP status and the reply's code field. They then switch to the UI thread to
 * call the callback with the reply's data node, or show a failure message.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using CefSharp;
using CefSharp.WinForms.Internals;
using System.Windows.Forms;
using LandaTix.Forms;
using LandaTix.Code.Common;
using Newtonsoft.Json.Linq;
using LandaTix.Code.Enums;
using Newtonsoft.Json;

namespace LandaTix.Code.JSObjects.Settings
{
    public partial class JSSettings
    {
        [BindingExcludeAttribute]
        public async void QueryShortcutState(string callback)
        {
            bool success = false;
            JObject jData = null;
            try
            {
                jData = new JObject();
                jData["success"] = success.ToString().ToLower();
                jData["functionKeyCombination"] = Config.FunctionKeyCombination;
                jData["messageKey"] = Config.MessageKey;

                //判断快捷键是否被占用
                jData["messageKeyInUse"] = KeyboardHook.HotKeyIsInUse(Config.FunctionKeyCombination, Config.MessageKey) ? "true" : "false";


                success = true;
                jData["success"] = success.ToString().ToLower();

                // The compact JSON is wrapped in parentheses, e.g.
                // ({"success":"true","functionKeyCombination":...,"messageKeyInUse":"false"}); if
                // anything above throws, the callback is not run at all.
                ExecuteJavascript(callback, "(" + jData.ToString(Formatting.None) + ")");
            }
            catch (Exception ext)
            {
            }
        }

        [BindingExcludeAttribute]
        public async void SaveShortcutSetting(string json, string callback)
        {
            await Task.Run(() =>
            {
                try
                {
                    bool success = false;
                    JObject jData = null;

                    // The page's JSON string is parsed into a token and posted as the request
                    // body; the request returns its result directly, so it runs inside Task.Run to
                    // keep the UI thread free.
                    var result = HttpModule.HttpPost_WithAuth($"{Config.ServerURL}/setting/shortcut/save", JsonConvert.DeserializeObject(json));


                    if (result.StatusCode == System.Net.HttpStatusCode.OK)
                    {
                        jData = JsonConvert.DeserializeObject(result.Html) as JObject;

                        // Both the HTTP status and the reply's numeric code must signal success; a
                        // 200 carrying any other code falls through to the failure message.
                        if (jData != null && ((EnumErrorCode)CheckData.Check_Int(jData["code"])) == EnumErrorCode.success)
                        {
                            success = true;
                        }
                    }

                    // Page script has to be run from the UI thread, so the outcome is handed back
                    // from the worker task here.
                    this.parentForm.InvokeOnUiThreadIfRequired(() =>
                    {
                        if (success)
                        {
                            // Only the node under the StringTable.Get(11286) key is passed,
                            // compactly serialized; e.g. callback "done" and node {"ok":1} give
                            // done({"ok":1}).
                            this.parentForm.ExecuteJavascript(string.Concat(callback, "(", JsonConvert.SerializeObject(jData[StringTable.Get(11286)], Formatting.None), ")"));
                        }
                        else
                        {
                            // The failure script is assembled from two string-table fragments
                            // around the localized Res.Setting.String52 text, and the callback is
                            // not called.
                            this.parentForm.ExecuteJavascript(StringTable.Get(102950) + Res.Setting.String52 + StringTable.Get(19316));
                        }
                    });
                }
                catch (Exception ext)
                {
                    LogHelper.Log("JSWindow.Position：" + ext.ToString());
                }
            });
        }

        public async void QueryPageList(string json, string callback)
        {
            await Task.Run(() =>
            {
                try
                {
                    bool success = false;
                    JObject jData = null;
                    int page = 0;
                    int size = 0;

                    // For input such as "null" DeserializeObject<JObject> returns null, and then
                    // nothing is sent and the callback never runs.
                    JObject query = JsonConvert.DeserializeObject<JObject>(json);

                    if (query == null)
                    {
                        return;
                    }

                    // Page and size are kept from the request so they can be written back into the
                    // reply below.
                    page = CheckData.Check_Int(query[StringTable.Get(49962)]);
                    size = CheckData.Check_Int(query[StringTable.Get(40020)]);

                    // The original json string is posted, not the parsed query object.
                    var result = HttpModule.HttpPost_WithAuth(Config.ServerURL + StringTable.Get(133334), JsonConvert.DeserializeObject(json));

                    if (result.StatusCode == System.Net.HttpStatusCode.OK)
                    {
                        jData = JsonConvert.DeserializeObject(result.Html) as JObject;

                        if (jData != null && ((EnumErrorCode)CheckData.Check_Int(jData["code"])) == EnumErrorCode.success)
                        {
                            success = true;
                        }
                    }

                    this.parentForm.InvokeOnUiThreadIfRequired(() =>
                    {
                        if (success)
                        {
                            // This overwrites the paging fields in the reply's data node with the
                            // requested values, so a request for page 2 with size 20 comes back
                            // carrying exactly 2 and 20.
                            jData[StringTable.Get(11286)][StringTable.Get(49962)] = page;
                            jData[StringTable.Get(11286)][StringTable.Get(40020)] = size;
                            this.parentForm.ExecuteJavascript(string.Concat(callback, "(", JsonConvert.SerializeObject(jData[StringTable.Get(11286)], Formatting.None), ")"));
                        }
                        else
                        {
                            this.parentForm.ExecuteJavascript(StringTable.Get(102950) + Res.Setting.String52 + StringTable.Get(19316));
                        }
                    });
                }
                catch (Exception ext)
                {
                    // A failure in parsing, posting or building the reply is logged with its stack
                    // trace, and the page gets no answer.
                    LogHelper.Log(StringTable.Get(133400) + ext.ToString());
                }
            });
        }
    }
}
