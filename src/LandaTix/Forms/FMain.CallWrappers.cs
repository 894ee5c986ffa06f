/*
 * Collects one-line static helpers on the main form. Each forwards to a single call: string
 * joining and formatting, WinForms property setters and queries, CefSharp browser handler
 * assignment and JavaScript object registration, process and file checks, JSON building, and reads
 * of fields on session, message, operator-status and update models. No helper keeps state or calls
 * another, so they can be used in any order. Arguments pass straight to the underlying member, so
 * null and invalid input behave as that member defines.
 */
namespace LandaTix.Forms
{
    using CefSharp;
    using CefSharp.WinForms;
    using CefSharp.WinForms.Internals;
    using Code;
    using Code.Common;
    using Code.Enums;
    using Code.Models;
    using Code.Models.Message;
    using Code.Models.Message.Chat;
    using Code.Models.Message.General;
    using Code.Models.Message.Notice;
    using LandaTix.Res;
    using Mi.UI;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using System;
    using System.Collections;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Drawing;
    using System.IO;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Web;
    using System.Windows.Forms;

    public partial class FMain : UIForm
    {
        /// <summary>
        /// string.Concat treats a null part as empty, so ConcatStrings(null, "x") returns "x"
        /// rather than throwing. The three- and four-part overloads below behave the same way.
        /// </summary>
        internal static string ConcatStrings(string first, string second)
        {
            return string.Concat(first, second);
        }

        internal static void SetDock(Control control, DockStyle dock)
        {
            control.Dock = dock;
        }

        internal static void SetMenuHandler(ChromiumWebBrowser browser, IContextMenuHandler handler)
        {
            browser.MenuHandler = handler;
        }

        internal static IJavascriptObjectRepository GetJavascriptObjectRepository(ChromiumWebBrowser browser)
        {
            return browser.JavascriptObjectRepository;
        }

        /// <summary>
        /// With isAsync true, CefSharp exposes the object's methods to page script as
        /// promise-returning calls. The name is the identifier script uses to reach the object.
        /// </summary>
        internal static void RegisterJavascriptObject(IJavascriptObjectRepository repository, string name, object value, bool isAsync, BindingOptions options)
        {
            repository.Register(name, value, isAsync, options);
        }

        /// <summary>
        /// The handler setters here and below replace any handler already assigned to the browser;
        /// they do not chain to it.
        /// </summary>
        internal static void SetDragHandler(ChromiumWebBrowser browser, IDragHandler handler)
        {
            browser.DragHandler = handler;
        }

        internal static void SetLifeSpanHandler(ChromiumWebBrowser browser, ILifeSpanHandler handler)
        {
            browser.LifeSpanHandler = handler;
        }

        internal static void SetRequestHandler(ChromiumWebBrowser browser, IRequestHandler handler)
        {
            browser.RequestHandler = handler;
        }

        internal static Control.ControlCollection GetControls(Control control)
        {
            return control.Controls;
        }

        /// <summary>
        /// ControlCollection.Add makes the collection's owner the control's parent. A control that
        /// already has a parent is moved out of its old container.
        /// </summary>
        internal static void AddControl(Control.ControlCollection controls, Control control)
        {
            controls.Add(control);
        }

        internal static void SetShowRadius(UIForm form, bool value)
        {
            form.ShowRadius = value;
        }

        internal static void SetShowShadow(UIForm form, bool value)
        {
            form.ShowShadow = value;
        }

        internal static void SetShowIcon(Form form, bool value)
        {
            form.ShowIcon = value;
        }

        internal static void SetShowTitle(UIForm form, bool value)
        {
            form.ShowTitle = value;
        }

        internal static void SetShowDragStretch(UIForm form, bool value)
        {
            form.ShowDragStretch = value;
        }

        internal static void SetShowRect(UIForm form, bool value)
        {
            form.ShowRect = value;
        }

        /// <summary>
        /// SystemColors.ControlLight follows the current Windows colour scheme, so it is read on
        /// each call rather than fixed.
        /// </summary>
        internal static Color GetControlLightColor()
        {
            return SystemColors.ControlLight;
        }

        internal static void SetRectColor(UIForm form, Color color)
        {
            form.RectColor = color;
        }

        internal static void SetShowFullScreen(UIForm form, bool value)
        {
            form.ShowFullScreen = value;
        }

        internal static bool IsBrowserInitialized(IsBrowserInitializedChangedEventArgs args)
        {
            return args.IsBrowserInitialized;
        }

        /// <summary>
        /// InvokeOnUiThreadIfRequired runs the action directly when already on the control's
        /// thread. Otherwise it marshals the action through Invoke, so the caller blocks until the
        /// action finishes.
        /// </summary>
        internal static void InvokeOnUiThread(Control control, Action action)
        {
            ControlExtensions.InvokeOnUiThreadIfRequired(control, action);
        }

        /// <summary>
        /// ShowDialog blocks until the dialog closes and returns the result set on it. The owner
        /// keeps the dialog above that window while it is open.
        /// </summary>
        internal static DialogResult ShowDialogWithOwner(Form form, IWin32Window owner)
        {
            return form.ShowDialog(owner);
        }

        internal static void SetWindowState(Form form, FormWindowState state)
        {
            form.WindowState = state;
        }

        internal static string GetMainString8()
        {
            return Main.String8;
        }

        internal static string GetAppTitle()
        {
            return Editon.AppTitle;
        }

        /// <summary>
        /// Format throws FormatException if the format string names an index past the supplied
        /// arguments. For example, "{3}" fails here because only indexes 0 to 2 exist.
        /// </summary>
        internal static string FormatString(string format, object arg0, object arg1, object arg2)
        {
            return string.Format(format, arg0, arg1, arg2);
        }

        internal static void SetText(Control control, string text)
        {
            control.Text = text;
        }

        internal static string GetMainString26()
        {
            return Main.String26;
        }

        /// <summary>
        /// NotifyIcon enforces a maximum tooltip length and throws ArgumentException for longer
        /// text, so long titles must be shortened before they reach this call.
        /// </summary>
        internal static void SetNotifyIconText(NotifyIcon notifyIcon, string text)
        {
            notifyIcon.Text = text;
        }

        /// <summary>
        /// Activate brings the form forward only when the application already has focus. Otherwise
        /// Windows flashes the taskbar button instead.
        /// </summary>
        internal static void ActivateForm(Form form)
        {
            form.Activate();
        }

        internal static void WriteLog(string message)
        {
            LogHelper.Log(message);
        }

        /// <summary>
        /// StartupPath is the folder of the executable without a trailing separator, which is why
        /// paths are built with CombinePath rather than concatenation.
        /// </summary>
        internal static string GetStartupPath()
        {
            return Application.StartupPath;
        }

        /// <summary>
        /// If the second part is rooted, Path.Combine returns it unchanged. For example,
        /// Combine("C:\\a", "D:\\b") gives "D:\\b".
        /// </summary>
        internal static string CombinePath(string first, string second)
        {
            return Path.Combine(first, second);
        }

        /// <summary>
        /// File.Exists returns false instead of throwing for null, empty or malformed paths, for
        /// directories, and when access is denied.
        /// </summary>
        internal static bool FileExists(string path)
        {
            return File.Exists(path);
        }

        internal static bool IsNullOrEmpty(string value)
        {
            return string.IsNullOrEmpty(value);
        }

        internal static Process GetCurrentProcess()
        {
            return Process.GetCurrentProcess();
        }

        /// <summary>
        /// ProcessName omits the file extension, so a process started from "app.exe" reports "app".
        /// </summary>
        internal static string GetProcessName(Process process)
        {
            return process.ProcessName;
        }

        internal static string ConcatStrings(string first, string second, string third)
        {
            return string.Concat(first, second, third);
        }

        internal static string ConcatStrings(string first, string second, string third, string fourth)
        {
            return string.Concat(first, second, third, fourth);
        }

        /// <summary>
        /// UrlEncode writes spaces as '+' and escapes reserved characters. For example, "a b&amp;c"
        /// becomes "a+b%26c".
        /// </summary>
        internal static string UrlEncode(string value)
        {
            return HttpUtility.UrlEncode(value);
        }

        /// <summary>
        /// Process.Start can return null when no new process is created, for example when an
        /// existing one handles the request. It throws if the file cannot be found.
        /// </summary>
        internal static Process StartProcess(string fileName, string arguments)
        {
            return Process.Start(fileName, arguments);
        }

        internal static string GetExceptionMessage(Exception exception)
        {
            return exception.Message;
        }

        /// <summary>
        /// string.Compare is culture-sensitive and case-sensitive, and it orders null before any
        /// string. Only the sign of the result is meaningful: Compare("a", "b") is negative.
        /// </summary>
        internal static int CompareStrings(string first, string second)
        {
            return string.Compare(first, second);
        }

        internal static string GetPublicString1()
        {
            return Public.String1;
        }

        internal static string GetMainString12()
        {
            return Main.String12;
        }

        internal static string GetMainString11()
        {
            return Main.String11;
        }

        internal static string GetPublicString9()
        {
            return Public.String9;
        }

        internal static string GetPublicString10()
        {
            return Public.String10;
        }

        internal static string GetPublicString4()
        {
            return Public.String4;
        }

        internal static string FormatString(string format, object arg0)
        {
            return string.Format(format, arg0);
        }

        internal static string GetPublicString5()
        {
            return Public.String5;
        }

        /// <summary>
        /// The implicit conversion wraps the string in a JValue, so it can be passed to
        /// AddJsonProperty or SetJsonProperty.
        /// </summary>
        internal static JToken ToJToken(string value)
        {
            return value;
        }

        /// <summary>
        /// JObject.Add throws ArgumentException when the property name is already present.
        /// SetJsonProperty below overwrites instead.
        /// </summary>
        internal static void AddJsonProperty(JObject json, string name, JToken value)
        {
            json.Add(name, value);
        }

        /// <summary>
        /// Formatting.Indented adds line breaks and indentation, while Formatting.None gives
        /// compact output. The converters are consulted before default serialization for the types
        /// they handle.
        /// </summary>
        internal static string SerializeJson(object value, Formatting formatting, JsonConverter[] converters)
        {
            return JsonConvert.SerializeObject(value, formatting, converters);
        }

        /// <summary>
        /// Task.Run queues the action on the thread pool and returns at once. Exceptions surface
        /// only through the returned Task, and the action must go through InvokeOnUiThread to touch
        /// controls.
        /// </summary>
        internal static Task RunTask(Action action)
        {
            return Task.Run(action);
        }

        internal static int GetAccessWay(SessionItem session)
        {
            return session.accessway;
        }

        internal static int GetMessageType(MessageItem message)
        {
            return message.msgtype;
        }

        internal static int GetInitiator(SessionItem session)
        {
            return session.initiator;
        }

        internal static int GetReceiver(SessionItem session)
        {
            return session.receiver;
        }

        internal static object GetSender(MessageItem message)
        {
            return message.sender;
        }

        internal static int GetSessionStatus(SessionItem session)
        {
            return session.status;
        }

        internal static int GetCurrentOperatorId(SessionItem session)
        {
            return session.currentoperatorid;
        }

        internal static bool CheckPermission(long value, EnumOperatorPermission permission)
        {
            return PermissionHelper.CheckPermission(value, permission);
        }

        internal static object GetChatOperatorIds(SessionItem session)
        {
            return session.chatoperatorids;
        }

        /// <summary>
        /// string.Contains is ordinal and case-sensitive. It throws when part is null, and calling
        /// it on a null value throws as well.
        /// </summary>
        internal static bool ContainsString(string value, string part)
        {
            return value.Contains(part);
        }

        internal static object GetMessageContent(MessageItem message)
        {
            return message.content;
        }

        internal static object GetUndoId(UndoMessage message)
        {
            return message.undoid;
        }

        internal static bool RemoveCachedMessage(string id)
        {
            return MessageCacheManager.RemoveMessageItem(id);
        }

        internal static object GetTextContent(TextMessage message)
        {
            return message.content;
        }

        internal static object HtmlToText(string html)
        {
            return CheckData.HtmlToText(html);
        }

        internal static object GetModelContent(MessageModel model)
        {
            return model.content;
        }

        internal static object GetGeneralVisitorId(GeneralMessage message)
        {
            return message.visitorid;
        }

        internal static int GetModelMessageType(MessageModel model)
        {
            return model.msgtype;
        }

        internal static JToken ToJToken(int value)
        {
            return value;
        }

        /// <summary>
        /// The indexer adds the property or replaces its existing value, so repeated calls with the
        /// same name keep only the last value.
        /// </summary>
        internal static void SetJsonProperty(JObject json, string name, JToken value)
        {
            json[name] = value;
        }

        internal static int GetOperatorStatus(OperatorStatusMessage message)
        {
            return message.status;
        }

        internal static int GetPcOnline(OperatorStatusMessage message)
        {
            return message.pc_online;
        }

        internal static DateTime GetPcLastLoginTime(OperatorStatusMessage message)
        {
            return message.pc_lastlogintime;
        }

        internal static object GetPcLastLoginIp(OperatorStatusMessage message)
        {
            return message.pc_lastloginip;
        }

        internal static object GetPcLastLoginLocation(OperatorStatusMessage message)
        {
            return message.pc_lastloginlocation;
        }

        internal static int GetMobileDeviceType(OperatorStatusMessage message)
        {
            return message.m_devicetype;
        }

        internal static int GetMobileOnline(OperatorStatusMessage message)
        {
            return message.m_online;
        }

        internal static DateTime GetMobileLastLoginTime(OperatorStatusMessage message)
        {
            return message.m_lastlogintime;
        }

        internal static object GetMobileLastLoginIp(OperatorStatusMessage message)
        {
            return message.m_lastloginip;
        }

        internal static object GetMobileLastLoginLocation(OperatorStatusMessage message)
        {
            return message.m_lastloginlocation;
        }

        internal static int GetStatusOperatorId(OperatorStatusMessage message)
        {
            return message.operatorid;
        }

        internal static object GetOperatorItem(int id)
        {
            return SettingCacheManager.GetOperatorItem(id);
        }

        internal static int GetUpdatedOperatorId(OperatorUpdateMessage message)
        {
            return message.id;
        }

        internal static object GetUpdatedCustomerVisitorId(CustomerUpdateMessage message)
        {
            return message.visitorid;
        }

        internal static object GetCustomerItem(string visitorId)
        {
            return CRMCacheManager.GetCustomerItem(visitorId);
        }

        /// <summary>
        /// JToken.FromObject serializes the object with a default JsonSerializer, producing a
        /// JObject, JArray or JValue depending on its shape.
        /// </summary>
        internal static JToken JTokenFromObject(object value)
        {
            return JToken.FromObject(value);
        }

        internal static FormCollection GetOpenForms()
        {
            return Application.OpenForms;
        }

        /// <summary>
        /// OpenForms changes as forms open and close, so an index valid when the count was read can
        /// be out of range later and then throws.
        /// </summary>
        internal static Form GetFormAt(FormCollection forms, int index)
        {
            return forms[index];
        }

        internal static string GetControlName(Control control)
        {
            return control.Name;
        }

        /// <summary>
        /// The == operator on strings compares values ordinally. Two nulls are equal, and null
        /// never equals a non-null string.
        /// </summary>
        internal static bool StringEquals(string first, string second)
        {
            return first == second;
        }

        internal static int GetCollectionCount(ReadOnlyCollectionBase collection)
        {
            return collection.Count;
        }

        /// <summary>
        /// Reading Handle creates the window handle if it does not exist yet, which can force early
        /// creation of the control's window.
        /// </summary>
        internal static IntPtr GetHandle(Control control)
        {
            return control.Handle;
        }

        internal static bool HandleEquals(IntPtr first, IntPtr second)
        {
            return first == second;
        }

        /// <summary>
        /// ContainsFocus is true when the control or any child holds focus. IsFocused below checks
        /// only the control itself.
        /// </summary>
        internal static bool HasFocusWithin(Control control)
        {
            return control.ContainsFocus;
        }

        internal static Form[] GetOwnedForms(Form form)
        {
            return form.OwnedForms;
        }

        internal static bool IsVisible(Control control)
        {
            return control.Visible;
        }

        /// <summary>
        /// CanFocus requires the control to have a handle and to be visible and enabled along with
        /// its parents.
        /// </summary>
        internal static bool IsFocusable(Control control)
        {
            return control.CanFocus;
        }

        internal static void SetVisible(Control control, bool visible)
        {
            control.Visible = visible;
        }

        internal static void BringControlToFront(Control control)
        {
            control.BringToFront();
        }

        internal static bool IsFocused(Control control)
        {
            return control.Focused;
        }

        /// <summary>
        /// Focus returns false when focus cannot move, for example when CanFocus is false.
        /// </summary>
        internal static bool FocusControl(Control control)
        {
            return control.Focus();
        }

        /// <summary>
        /// Refresh invalidates the control and its children and repaints them immediately rather
        /// than waiting for the next paint message.
        /// </summary>
        internal static void RefreshControl(Control control)
        {
            control.Refresh();
        }

        internal static void SetNotifyIcon(NotifyIcon notifyIcon, Icon icon)
        {
            notifyIcon.Icon = icon;
        }

        internal static object GetLogoAway()
        {
            return Editon.LogoAway;
        }

        internal static object GetLogoBusy()
        {
            return Editon.LogoBusy;
        }

        internal static object GetLogoOffline()
        {
            return Editon.LogoOffline;
        }

        internal static object GetLogoHide()
        {
            return Editon.LogoHide;
        }

        /// <summary>
        /// Setting Cancel to true in a closing handler stops the close, so the form stays open.
        /// </summary>
        internal static void SetCancel(CancelEventArgs args, bool cancel)
        {
            args.Cancel = cancel;
        }

        /// <summary>
        /// Application.Exit raises FormClosing on each open form before closing them. A handler
        /// that cancels stops the exit.
        /// </summary>
        internal static void ExitApplication()
        {
            Application.Exit();
        }
    }
}
