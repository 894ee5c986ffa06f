using System;
using System.Windows.Forms;
using CefSharp;
using CefSharp.WinForms.Internals;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LandaTix.Code.Common
{
    /// <summary>
    /// What the settings pieces call on callbacks, actions and values (JSSettings.PostSettingReply.cs, JSSettings.SettingsByOp.cs, JSSettings.SaveSystemSettings.cs).
    /// </summary>
    public static class SettingsExtensions
    {
        /// <summary>
        /// The value as text; null gives an empty string.
        /// </summary>
        public static string ToStringNullToEmpty(this object obj)
        {
            JToken token = obj as JToken;
            if (token != null)
                return token.ToString(Formatting.None);
            return obj == null ? string.Empty : obj.ToString();
        }

        /// <summary>
        /// Runs the action on the control's UI thread.
        /// </summary>
        public static void InvokeOnUiThreadIfRequired(this Action action, Control control)
        {
            control.InvokeOnUiThreadIfRequired(action);
        }

        /// <summary>
        /// Hands the page's callback the name and the data (as JSON text), on the form's UI thread.
        /// </summary>
        public static void ExecuteWithParams(this IJavascriptCallback callback, Control form, string name, JObject data)
        {
            form.InvokeOnUiThreadIfRequired(() => callback.ExecuteAsync(name, JsonConvert.SerializeObject(data, Formatting.None)));
        }

        /// <summary>
        /// 隐藏的字符串 (JSSettings.PostSettingReply.cs: 0.mQ9ouimMp(n)): not decoded, every number reads as empty.
        /// </summary>
        public static string mQ9ouimMp(this int _, int id)
        {
            return EncodedStrings.Get(id);
        }
    }
}
