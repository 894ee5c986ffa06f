using System;
using System.Collections.Generic;
using System.Linq;
using CefSharp.WinForms.Internals;
using LandaTix.Code;
using LandaTix.Code.Common;
using LandaTix.Code.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LandaTix.Forms
{
    /// <summary>
    /// What the settings page's service configuration asks of its window.
    /// </summary>
    public partial class FSettings
    {
        private SettingView settingView;

        /// <summary>
        /// 设置页面的视图: the operators and roles pages inside the settings page.
        /// </summary>
        internal SettingView WASettingView
        {
            get { return settingView ?? (settingView = new SettingView(this)); }
        }

        /// <summary>
        /// 在窗口线程上执行 (queued)
        /// </summary>
        internal void BeginInvokeX(Action action)
        {
            BeginInvoke(action);
        }

        internal void SendToFrm(Action action)
        {
            this.InvokeOnUiThreadIfRequired(action);
        }

        /// <summary>
        /// 客服与客服组的页面: each operatorSettigns.* call of the page goes to the server's operator
        /// endpoints; the main window's operator and group caches take the reply and the page
        /// function of that name gets it. The other page functions (roles, passwords, force logout)
        /// are called with the page's data.
        /// </summary>
        internal class SettingView
        {
            private readonly FSettings form;
            private readonly List<string> children = new List<string>();

            internal SettingView(FSettings form)
            {
                this.form = form;
            }

            /// <summary>子页面已加载 (operators, roles)</summary>
            internal void childBrowser(string name)
            {
                children.Add(name);
                form.ExecuteJavascript("typeof(childBrowserReady) != 'undefined' && childBrowserReady(" + JsonConvert.SerializeObject(name) + ");");
            }

            internal void callJsFunction(string function, string param = null)
            {
                string reply = param ?? string.Empty;
                if (function.StartsWith("operatorSettigns."))
                {
                    string action = function.Substring("operatorSettigns.".Length);
                    HttpResult result = HttpModule.HttpPost_WithAuth(Config.ServerURL + "/cmdServiceSettings/operators/" + action, string.IsNullOrEmpty(param) ? null : JsonConvert.DeserializeObject(param));
                    JObject jData = JsonConvert.DeserializeObject(result.Html) as JObject;
                    if (jData == null || CheckData.Check_Int(jData["code"]) != 0)
                    {
                        form.ExecuteJavascript("alert(" + JsonConvert.SerializeObject(Res.Setting.String52) + ");");
                        return;
                    }
                    JToken data = jData["data"];
                    if (data?["operators"] is JArray)
                    {
                        foreach (OperatorItem op in SettingCacheManager.GetOperatorList())
                            SettingCacheManager.RemoveOperatorItem(op.id);
                        SettingCacheManager.AddOperators(data["operators"].ToObject<List<OperatorItem>>());
                    }
                    if (data?["groups"] is JArray)
                    {
                        foreach (OperatorGroupItem group in SettingCacheManager.GetGroupList())
                            SettingCacheManager.RemoveOperatorGroupItem(group.id);
                        SettingCacheManager.AddGroups(data["groups"].ToObject<List<OperatorGroupItem>>());
                    }
                    reply = data.ToString(Formatting.None);
                }
                form.ExecuteJavascript(function + "(" + reply + ");");
            }
        }
    }
}
