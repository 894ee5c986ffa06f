/*
 * Relays the settings page's mini-program calls (accounts, groups, media) to the server and
 * answers through a JavaScript callback in the open settings form. Each public method names the
 * endpoint and the callback and forwards the page's JSON. WeappPost does the work: it posts to
 * /TelsaRenPhoto/<name>, reads the status, and calls the callback with the data or with a fallback
 * string.
 */
using System;
using System.Linq;
using System.Net;
using System.Windows.Forms;
using CefSharp.WinForms.Internals;
using LandaTix.Code;
using LandaTix.Code.Common;
using LandaTix.Code.Enums;
using LandaTix.Code.JSObjects.Main;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LandaTix.Forms
{
    public partial class FMain
    {
        // 小程序 (settings page): accounts, groups and media, each posted to /TelsaRenPhoto/<name>
        // as the material dialog's bridge posts its own.
        public void WeappGetList(string json) { WeappPost("weappGetList", "weappGetList", json); }
        public void UnbindWeapp(string json) { WeappPost("unbindWeapp", "unbindWeapp", json); }
        public void UpdateWeapp(string json) { WeappPost("updateWeapp", "updateWeapp", json); }
        public void WeappBind(string param) { WeappPost("weappBind", "weappBind", param); }
        /// <summary>
        /// The page supplies the callback name here and sends no parameters, so the body is an
        /// empty JSON object.
        /// </summary>
        public void WeappThirdAuth(string callback) { WeappPost("weappThirdAuth", callback, "{}"); }
        public void WeappGetParam() { WeappPost("weappGetParam", "weappGetParam", "{}"); }
        public void WeappUpdOpen(string json) { WeappPost("weappUpdOpen", "weappUpdOpen", json); }
        public void GetGroups(string callback, string json) { WeappPost("weappGetGroups", callback, json); }
        public void AddGroups(string callback, string json) { WeappPost("weappAddGroups", callback, json); }
        public void UpdateGroups(string callback, string json) { WeappPost("weappUpdGroups", callback, json); }
        public void DelGroups(string callback, string json) { WeappPost("weappDelGroups", callback, json); }
        public void GetMedia(string callback, string json) { WeappPost("weappGetMedia", callback, json); }
        public void AddMedia(string callback, string json) { WeappPost("weappAddMedia", callback, json); }
        public void UpdMedia(string callback, string json) { WeappPost("weappUpdMedia", callback, json); }

        /// <summary>
        /// 小程序请求: the page's json posted; status 0 gives the settings page callback(data),
        /// anything else callback(Setting.String1).
        /// </summary>
        private void WeappPost(string name, string callback, string json)
        {
            try
            {
                // Malformed json throws here and is only logged, so the page's callback is never
                // called.
                HttpResult result = HttpModule.HttpPost_WithAuth(Config.ServerURL + "/TelsaRenPhoto/" + name, JsonConvert.DeserializeObject(json));
                JObject jdata = null;
                // A non-OK response leaves jdata null, which selects the fallback reply below.
                if (result.StatusCode == HttpStatusCode.OK)
                {
                    jdata = JsonConvert.DeserializeObject(result.Html) as JObject;
                }
                // Both branches produce a JSON literal: the data as an object or array, or the
                // fallback as a quoted string. Either can be spliced straight into the script,
                // e.g. weappGetList({"list":[]});.
                string reply = jdata != null && (EnumErrorCode)CheckData.Check_Int(jdata["status"]) == EnumErrorCode.success
                    ? JsonConvert.SerializeObject(jdata["data"], Formatting.None)
                    : JsonConvert.SerializeObject(Res.Setting.String1);
                // If the settings form is closed, the reply is dropped without error.
                FSettings settings = Application.OpenForms.OfType<FSettings>().FirstOrDefault();
                settings?.InvokeOnUiThreadIfRequired(() => settings.ExecuteJavascript(callback + "(" + reply + ");"));
            }
            catch (Exception ex)
            {
                LogHelper.Log(name + "." + ex.ToString());
            }
        }
    }
}
