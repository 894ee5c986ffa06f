/*
 * Fetches operator client options and the visitor list from the server, synchronously on whatever
 * thread calls them, and hands the outcome back to the UI thread through parentForm. It also
 * supplies a long run of static helpers that take untyped object arguments and cast them before
 * calling into Newtonsoft.Json, WinForms, string, encoding, clipboard and the app's cache
 * managers. Both request methods post with authentication and treat anything but HTTP 200 with a
 * JSON object body as an error. Every helper is marked NoInlining, so the JIT keeps each as its
 * own call. A value of the wrong runtime type makes a helper's cast throw InvalidCastException.
 */
using CefSharp;
using CefSharp.WinForms.Internals;
using LandaTix.Code.Common;
using LandaTix.Code.Enums;
using LandaTix.Code.Models;
using LandaTix.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Web;
using System.Windows.Forms;

namespace LandaTix.Code.JSObjects.Main
{
    public partial class JSMain
    {
        /// <summary>
        /// 获取服务器端供JS调用的配置
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void RequestOperatorClientOptions()
        {
            try
            {
                // The endpoint is resolved against Config.ServerURL, so the same call goes to
                // whatever server the configuration points at.
                string _url = Config.ServerURL + "/System/GetOperatorClientOptions";
                HttpResult _result = HttpModule.HttpPost_WithAuth(_url, null);
                EnumErrorCode _code = EnumErrorCode.error;

                if (_result.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    // A body that parses to a JSON array or a primitive fails the as-cast and
                    // yields null instead of throwing; only malformed JSON throws here.
                    JObject _jobj = JsonConvert.DeserializeObject(_result.Html) as JObject;

                    if (_jobj != null)
                    {
                        _code = (EnumErrorCode)CheckData.Check_Int(_jobj["errcode"]);
                    }
                }

                // The UI callback is scheduled whether or not the status was 200. An exception
                // earlier in the try, such as a network or parse failure, skips straight to the
                // catch, so OnOperatorClientOptionsLoaded does not run in that case.
                parentForm.InvokeOnUiThreadIfRequired(new Action(OnOperatorClientOptionsLoaded));
            }
            catch (Exception ex)
            {
                // The exception is logged with its stack trace and swallowed, so the caller gets
                // no signal that the request failed.
                LogHelper.Log("JSMain.GetOperatorClientOptionsByThread Error: " + ex.ToString());
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnOperatorClientOptionsLoaded()
        {
            // Reached only through the UI-thread marshalling in RequestOperatorClientOptions, so
            // the script runs on parentForm's thread.
            RunScript(parentForm, "");
        }

        /// <summary>
        /// 访客列表
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void RequestVisitorList()
        {
            try
            {
                // The state object carries owner, code and data to Deliver, which runs later on
                // the UI thread. The result must therefore be stored in it before Deliver is
                // scheduled.
                VisitorListState _state = new VisitorListState();
                _state.owner = this;
                // Starts as an empty object so that Deliver receives non-null data even when the
                // request fails.
                _state.data = new JObject();

                string _url = Config.ServerURL + "/Operator/GetVisitorListData";
                // The post payload is four entries, each an object with a single value property.
                List<object> data = new List<object>();
                data.Add(new { value = "" });
                data.Add(new { value = "" });
                data.Add(new { value = "" });
                data.Add(new { value = "" });

                HttpResult _result = HttpModule.HttpPost_WithAuth(_url, data);
                // Stays error unless a 200 response with a JSON object body supplies an errcode.
                _state.code = EnumErrorCode.error;

                // With a non-200 status, Deliver still runs, carrying code error and the empty
                // JObject.
                if (_result.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    JObject _jobj = JsonConvert.DeserializeObject(_result.Html) as JObject;

                    if (_jobj != null)
                    {
                        _state.code = (EnumErrorCode)CheckData.Check_Int(_jobj["errcode"]);
                        // If the body has no data member, the indexer returns null and calling
                        // ToObject throws. The same happens if data cannot be converted to a list
                        // of ParamItem. Either way the catch logs the error and Deliver is never
                        // scheduled.
                        List<ParamItem> _items = _jobj["data"].ToObject<List<ParamItem>>();
                        _state.data = Consts.ParamsToJObject(_items);
                    }
                }

                // Deliver is bound to this request's own state instance, so overlapping calls each
                // deliver their own result.
                parentForm.InvokeOnUiThreadIfRequired(new Action(_state.Deliver));
            }
            catch (Exception ex)
            {
                LogHelper.Log("JSMain.GetVisitorListByThread Error: " + ex.ToString());
            }
        }

        /// <summary>
        /// 获取会话信息
        /// </summary>
        /// <param name="visitorId">访客ID</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetSessionItem(object visitorId)
        {
            // The cast requires a string. A non-string visitorId throws before the cache is
            // consulted.
            return SessionCacheManager.GetSessionItem((string)visitorId);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int GetUnread(object session)
        {
            // Reads and SetUnread writes the same unread field on one SessionItem. A null or
            // non-SessionItem argument throws.
            return ((SessionItem)session).unread;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetUnread(object session, int value)
        {
            ((SessionItem)session).unread = value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object StringToJToken(object text)
        {
            // Uses Newtonsoft's conversion from string to JToken, which wraps the text in a string
            // JValue.
            return (JToken)(string)text;
        }

        /// <summary>
        /// JObject.Add throws ArgumentException when the name is already present. SetJProperty is
        /// the variant that replaces an existing value.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void AddJProperty(object jobject, object name, object value)
        {
            ((JObject)jobject).Add((string)name, (JToken)value);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object JTokenFromObject(object value)
        {
            // Serializes any object graph into a token tree. Passing null throws.
            return JToken.FromObject(value);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void InvokeOnUiThread(object control, object action)
        {
            // Marshals the action onto the control's UI thread only when the caller is on another
            // thread; otherwise it runs the action directly.
            ControlExtensions.InvokeOnUiThreadIfRequired((Control)control, (Action)action);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object Concat2(object first, object second)
        {
            // string.Concat treats a null argument as empty, so Concat2(null, "a") returns "a".
            // The same holds for Concat3, Concat4 and ConcatArray.
            return string.Concat((string)first, (string)second);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void WriteLog(object message)
        {
            LogHelper.Log((string)message);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int ToInt(object value)
        {
            // Conversion rules come from CheckData.Check_Int, as they do for ToLong and
            // ToStringValue.
            return CheckData.Check_Int(value);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetOperatorItem(int id)
        {
            return SettingCacheManager.GetOperatorItem(id);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object SerializeToJson(object value)
        {
            // Uses Newtonsoft's default settings, with no formatting options or custom converters.
            return JsonConvert.SerializeObject(value);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object RunTask(object action)
        {
            // Returns the started Task boxed as object. Callers must cast it back to await or
            // inspect it.
            return Task.Run((Action)action);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object IntToJToken(int value)
        {
            // Wraps the integer in an integer JValue, the counterpart of StringToJToken.
            return (JToken)value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetJProperty(object jobject, object name, object value)
        {
            ((JObject)jobject)[(string)name] = (JToken)value;
        }

        /// <summary>
        /// Gives true for both null and "", so callers cannot tell those two cases apart.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool IsNullOrEmpty(object text)
        {
            return string.IsNullOrEmpty((string)text);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetFastreplyItem(int id)
        {
            // Returns an object that is then read through GetFastreplyContentType and
            // GetFastreplyContent, both of which cast it to FastreplyItem.
            return FastReplyCacheManager.GetFastreplyItem(id);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int GetFastreplyContentType(object item)
        {
            return ((FastreplyItem)item).contenttype;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetFastreplyContent(object item)
        {
            return ((FastreplyItem)item).content;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int GetAccessWay(object session)
        {
            return ((SessionItem)session).accessway;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static System.Net.HttpStatusCode GetStatusCode(object result)
        {
            // GetStatusCode and GetHtml let untyped callers read an HttpResult the same way the
            // two request methods above do.
            return ((HttpResult)result).StatusCode;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetHtml(object result)
        {
            return ((HttpResult)result).Html;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object DeserializeJson(object json)
        {
            // Without a target type, Newtonsoft returns a JObject or JArray for objects and
            // arrays, and boxed values for primitives. ParseJObject, by contrast, throws unless
            // the text is an object.
            return JsonConvert.DeserializeObject((string)json);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetJProperty(object jobject, object name)
        {
            // Returns null when the property is missing, rather than throwing.
            return ((JObject)jobject)[(string)name];
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool CheckPermission(long value, EnumOperatorPermission permission)
        {
            // The permission set travels as a long and is checked against one enum member by
            // PermissionHelper.
            return PermissionHelper.CheckPermission(value, permission);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool FileExists(object path)
        {
            // File.Exists returns false for null, empty or malformed paths instead of throwing.
            return File.Exists((string)path);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ImageToBase64(object path)
        {
            return CImageLibrary.ToBase64((string)path);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static System.DateTime ConvertToTime(long milliTime)
        {
            return CheckData.ConvertToTime(milliTime);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static long ToLong(object value)
        {
            return CheckData.Check_Long(value);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool IsLater(System.DateTime first, System.DateTime second)
        {
            // Strict comparison: equal times give false.
            return first > second;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static System.TimeSpan Subtract(System.DateTime first, System.DateTime second)
        {
            // The result is negative when first is earlier than second. For example, 10:00 minus
            // 10:30 is −30 minutes.
            return first - second;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static double Ceiling(double value)
        {
            // Rounds toward positive infinity: 2.1 becomes 3 and −2.1 becomes −2.
            return Math.Ceiling(value);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object BeginInvokeAction(object action, object callback, object state)
        {
            // Runs the delegate asynchronously on a pool thread and returns an IAsyncResult. The
            // callback receives state on completion, and exceptions surface only through
            // EndInvoke.
            return ((Action)action).BeginInvoke((AsyncCallback)callback, state);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ToStringValue(object value)
        {
            return CheckData.Check_String(value);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int GetEvaluateId(object session)
        {
            return ((SessionItem)session).evaluateid;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetEvaluateRemark(object session)
        {
            return ((SessionItem)session).evaluateremark;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool CanExecute(object callback)
        {
            // Reports whether the browser-side resources behind the JavaScript callback are still
            // available. Check it before executing the callback.
            return ((IJavascriptCallback)callback).CanExecute;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetProxy()
        {
            Config.SetProxy();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object Concat3(object first, object second, object third)
        {
            return string.Concat((string)first, (string)second, (string)third);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetAppVersion()
        {
            return Config.AppVersion;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetAppTitle()
        {
            return Res.Editon.AppTitle;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int GetViewerCount(object list)
        {
            // The argument must be exactly a List<ViewerItem>; any other collection type throws.
            // GetExportItemCount has the same constraint with OnlinetimeExportItem.
            return ((List<ViewerItem>)list).Count;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool IsMatch(object input, object pattern)
        {
            // The pattern is unanchored, so "abc" matches "b". A null input or pattern throws
            // ArgumentNullException.
            return Regex.IsMatch((string)input, (string)pattern);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object HtmlToText(object html)
        {
            return StringHelper.HtmlToTxt((string)html);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int GetLength(object text)
        {
            // Counts UTF-16 code units, not bytes. "中" has Length 1 but a UTF-8 GetByteCount of 3.
            return ((string)text).Length;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object AppendLine(object builder, object line)
        {
            // Returns the same StringBuilder, so calls can be chained.
            return ((StringBuilder)builder).AppendLine((string)line);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetUtf8()
        {
            // Pairs with GetBytes and GetByteCount. Encoding.GetBytes does not emit a byte-order
            // mark.
            return Encoding.UTF8;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetBytes(object encoding, object text)
        {
            return ((Encoding)encoding).GetBytes((string)text);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetClipboardData(object format, object value)
        {
            // WinForms clipboard calls require an STA thread and throw ThreadStateException
            // otherwise, so route them through the UI thread.
            Clipboard.SetData((string)format, value);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object Format(object format, object args)
        {
            // The args must be an object array. A string array also passes because of array
            // covariance, so "{0}-{1}" with { "a", "b" } gives "a-b".
            return string.Format((string)format, (object[])args);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int GetByteCount(object encoding, object text)
        {
            return ((Encoding)encoding).GetByteCount((string)text);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetInvariantCulture()
        {
            // Supplies the provider for FormatWithProvider, so that numbers format independently
            // of the user's locale, for example 1.5 rather than 1,5.
            return System.Globalization.CultureInfo.InvariantCulture;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object FormatWithProvider(object provider, object format, object args)
        {
            return string.Format((IFormatProvider)provider, (string)format, (object[])args);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object Concat4(object first, object second, object third, object fourth)
        {
            return string.Concat((string)first, (string)second, (string)third, (string)fourth);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetDataObjectData(object dataObject, object format, object value)
        {
            ((DataObject)dataObject).SetData((string)format, value);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetClipboardDataObject(object dataObject, bool copy)
        {
            // With copy true, the data stays on the clipboard after the application exits.
            Clipboard.SetDataObject(dataObject, copy);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int CompareStrings(object first, object second)
        {
            // Culture-sensitive comparison that returns a negative, zero or positive value. A null
            // string sorts before any non-null string.
            return string.Compare((string)first, (string)second);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ConcatArray(object values)
        {
            return string.Concat((string[])values);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object UrlEncode(object text)
        {
            // Encodes spaces as '+' and percent-encodes reserved characters in UTF-8.
            return HttpUtility.UrlEncode((string)text);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetEditionVersion()
        {
            return Res.Editon.Version;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetWebSite()
        {
            return Res.Editon.WebSite;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void OpenBrowser(object url)
        {
            CheckData.OpenBrowser((string)url);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetVisitorId(object session)
        {
            // Each getter from here down casts to one specific model type and returns a single
            // field. Passing a different model type throws InvalidCastException.
            return ((SessionItem)session).visitorid;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetImageUrl(object model)
        {
            return ((ImageContentModel)model).url;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetImageThumbUrl(object model)
        {
            return ((ImageContentModel)model).thumburl;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetFileUrl(object model)
        {
            return ((FileContentModel)model).url;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetFileName(object model)
        {
            return ((FileContentModel)model).name;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetFileSaveName(object model)
        {
            return ((FileContentModel)model).savename;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int GetFileLength(object model)
        {
            return ((FileContentModel)model).length;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetLinkUrl(object model)
        {
            return ((ImgTxtLinkContentModel)model).linkurl;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetLinkImageUrl(object model)
        {
            return ((ImgTxtLinkContentModel)model).imgurl;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetLinkTitle(object model)
        {
            return ((ImgTxtLinkContentModel)model).title;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetLinkDescription(object model)
        {
            return ((ImgTxtLinkContentModel)model).description;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetVoiceUrl(object model)
        {
            return ((VoiceContentModel)model).url;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int GetVoicePlayLength(object model)
        {
            return ((VoiceContentModel)model).playlength;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int GetVoiceLength(object model)
        {
            return ((VoiceContentModel)model).length;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetAppCardTitle(object model)
        {
            return ((AppCardContentModel)model).title;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetAppCardPagePath(object model)
        {
            return ((AppCardContentModel)model).pagepath;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetAppCardImageUrl(object model)
        {
            return ((AppCardContentModel)model).imgurl;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetAppCardFileName(object model)
        {
            return ((AppCardContentModel)model).filename;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetAppCardUrl(object model)
        {
            return ((AppCardContentModel)model).url;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ParseJObject(object json)
        {
            // Throws JsonReaderException when the text is not a JSON object, for example when it
            // is an array.
            return JObject.Parse((string)json);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int GetExportItemCount(object list)
        {
            return ((List<OnlinetimeExportItem>)list).Count;
        }
    }
}
